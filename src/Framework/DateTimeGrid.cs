/*
 * Pairs one Text cell of the date wheel with the number it shows: setting value rewrites the text
 * as the number followed by desc, and -1 marks a blank cell that IsValid reports as invalid.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Framework
{
    public class DateTimeGrid
    {
        private string _desc;
        private int _value;
        public Text text;

        public DateTimeGrid(string desc, Text text, int value)
        {
            _desc = desc;
            this.text = text;
            this.value = value;
        }

        public int value
        {
            set
            {
                _value = value;
                text.text = GetForamtString(value);
            }
            get { return _value; }
        }

        public bool IsValid()
        {
            return value != -1;
        }

        private string GetForamtString(int value)
        {
            if (value == -1) return string.Empty;
            return value + _desc;
        }
    }
}
