/*
 * Writes one value under a registry key on every selected object, reading it from a GDValue as a
 * float or an int depending on the write type. The value is evaluated before anything is selected,
 * and when it reports invalid, no objects are selected or written. Each branch releases its own
 * selection after writing.
 */
using System.Collections.Generic;
using UnityEngine;
using Game;
using Engine;

namespace GameDesign
{
    public class GDActionWriteRegistry : GDAction
    {
        private enum EWriteType
        {
            Float,
            Int
        }

        [SerializeField]
        private GDObjectSelectorAny m_objectToWriteTo;

        [SerializeField]
        private GDValue m_valueToWrite;

        [SerializeField]
        private EWriteType m_writeType;

        /// <summary>
        /// The key is used as it stands for every object and is empty by default.
        /// </summary>
        [SerializeField]
        private string m_registryKey = string.Empty;

        public override void Execute(ref GDContext context)
        {
            switch(m_writeType)
            {
            case EWriteType.Float:
                {
                    bool valid;
                    // Evaluating before selecting means an invalid value takes no selection and
                    // needs no release.
                    float floatValue = m_valueToWrite.GetValueFloat(ref context, out valid);

                    if (valid)
                    {
                        List<GDObject> objectList = context.SelectObjects(m_objectToWriteTo);

                        for(int i = 0, count = objectList.Count; i < count; i++)
                        {
                            objectList[i].SetRegisterValue(m_registryKey, floatValue);
                        }

                        context.ReleaseSelectedObjects(objectList);
                    }

                } break;

            case EWriteType.Int:
                {
                   bool valid;
                    // Same flow as the float case, except the int overload of SetRegisterValue
                    // receives the value.
                    int intValue = m_valueToWrite.GetValueInt(ref context, out valid);

                    if (valid)
                    {
                        List<GDObject> objectList = context.SelectObjects(m_objectToWriteTo);

                        for(int i = 0, count = objectList.Count; i < count; i++)
                        {
                            objectList[i].SetRegisterValue(m_registryKey, intValue);
                        }

                        context.ReleaseSelectedObjects(objectList);
                    }

                } break;
            }
        }
    }
}
