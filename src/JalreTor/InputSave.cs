/*
 * Save record that keeps the active input type in a serialized field; Flush has nothing to do.
 */
using JalreTor.Input;
using JalreTor.Save;
using UnityEngine;

namespace JalreTor
{
    public class InputSave : ISave
    {
        [SerializeField] private InputType activeInput;
        public InputType ActiveInput
        {
            get => activeInput;
            set => activeInput = value;
        }

        public void Flush() { }
    }
}
