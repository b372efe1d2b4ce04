/*
 * Base for intro cameras: subclasses may override the start and slowdown hooks.
 */
using Engine;
using GameDesign;

public abstract class CameraLogicIntro : CameraLogic
{
    protected CameraLogicIntro() { }

    public virtual void StartIntroSequence() { }
    public virtual void SlowdownIntroSequence() { }
}
