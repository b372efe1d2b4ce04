using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Engine.UI
{
    /// <summary>
    /// Makes the plainest view of a page, in place of its prefab: the page object with a blank
    /// placeholder for each [ShowInUiEditor] field left empty (a child object named after the
    /// field, holding the field's widget, itself filled the same way), fixed arrays made as long
    /// as asked, and serialisable settings made with their defaults. Buttons' badges start hidden,
    /// as nothing new waits behind them until their page says so.
    /// </summary>
    public static class UiViewBuilder
    {
        /// <summary>
        /// The page under the parent, hidden, with its placeholders; arrayLengths gives the length
        /// of array fields by field name (name, length, ...).
        /// </summary>
        public static T CreatePage<T>(Transform parent, params object[] arrayLengths) where T : UiPage
        {
            Dictionary<string, int> lengths = new Dictionary<string, int>();
            for (int i = 0; i + 1 < arrayLengths.Length; i += 2)
            {
                lengths[(string)arrayLengths[i]] = (int)arrayLengths[i + 1];
            }
            GameObject go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            go.transform.SetParent(parent);
            T page = go.AddComponent<T>();
            Fill(page, lengths);
            return page;
        }

        private static void Fill(object owner, Dictionary<string, int> lengths)
        {
            Transform parent = owner is Component ? ((Component)owner).transform : null;
            foreach (FieldInfo field in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (!field.IsDefined(typeof(ShowInUiEditorAttribute), true))
                {
                    continue;
                }
                Type type = field.FieldType;
                object value = field.GetValue(owner);
                int length;
                lengths.TryGetValue(field.Name, out length);
                Type elementType = GetArrayElementType(type);
                if (elementType != null)
                {
                    if (length > 0)
                    {
                        field.SetValue(owner, MakeArray(type, elementType, length, field.Name, parent, lengths));
                    }
                }
                else if (IsWidget(type))
                {
                    if ((value as UnityEngine.Object) == null)
                    {
                        field.SetValue(owner, MakeWidget(type, field.Name, parent, lengths));
                    }
                }
                else if (value == null && type.IsClass && type.IsSerializable && type.GetConstructor(Type.EmptyTypes) != null)
                {
                    field.SetValue(owner, Activator.CreateInstance(type));
                }
            }
        }

        private static bool IsWidget(Type type)
        {
            return type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract);
        }

        /// <summary>
        /// The element type of an array or of a fixed array (ExtendedArray), else null.
        /// </summary>
        private static Type GetArrayElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(ExtendedArray<>))
                {
                    return t.GetGenericArguments()[0];
                }
            }
            return null;
        }

        private static object MakeArray(Type type, Type elementType, int length, string name, Transform parent, Dictionary<string, int> lengths)
        {
            object array = type.IsArray ? Array.CreateInstance(elementType, length) : Activator.CreateInstance(type, length);
            if (!IsWidget(elementType))
            {
                return array;
            }
            PropertyInfo indexer = type.IsArray ? null : type.GetProperty("Item");
            for (int i = 0; i < length; ++i)
            {
                object element = MakeWidget(elementType, name + "[" + i + "]", parent, lengths);
                if (type.IsArray)
                {
                    ((Array)array).SetValue(element, i);
                }
                else
                {
                    indexer.SetValue(array, element, new object[] { i });
                }
            }
            return array;
        }

        private static object MakeWidget(Type type, string name, Transform parent, Dictionary<string, int> lengths)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent);
            if (type == typeof(GameObject))
            {
                return go;
            }
            Component widget = go.AddComponent(type);
            Fill(widget, lengths);
            if (widget is UiButton)
            {
                ((UiButton)widget).SetNotification(false);
            }
            return widget;
        }
    }
}
