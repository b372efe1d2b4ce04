/*
 * Declares UITextArray, a serializable ExtendedArray of UiText whose one constructor passes the
 * given size.
 */
using System;

namespace Engine.UI
{
    [Serializable]
    public class UITextArray : ExtendedArray<UiText>
    {
        public UITextArray(int size) : base(size)
        {
        }
    }
}
