/*
 * Holds a form's validation rules in a list whose order is the order they are checked; rules are
 * appended or inserted at a position and read back by index.
 */
using System;
using System.Collections.Generic;

namespace Valdera.Kernel.Domains
{
    /// <summary>
    /// The validation rules of a form, in the order they are checked.
    /// </summary>
    [Serializable]
    public class UbiValidateConstraints
    {
        private readonly List<UbiValidateElement> _elements = new List<UbiValidateElement>();

        public int ValidationCount
        {
            get { return _elements.Count; }
        }

        public UbiValidateElement GetValidateElement(int index)
        {
            return _elements[index];
        }

        public void AddRawValidation(UbiValidateElement element)
        {
            _elements.Add(element);
        }

        public void InsertRawValidation(int index, UbiValidateElement element)
        {
            // The index may equal ValidationCount to append; a larger one makes the list throw.
            _elements.Insert(index, element);
        }
    }
}
