/*
 * ModelNode subclass that adds no members and keeps base name hashing and transform capture.
 */
using UnityEngine;
using Engine;

public class ModelNodeStaticHub : ModelNode
{
}
