// Stand-in for the Crystal Reports runtime: the parameter fields that a report file declares and
// the values that the reports give them.
using System;
using System.Collections.Generic;

namespace CrystalDecisions.Shared
{
    public class ParameterFields : List<ParameterField>
    {
        /// <summary>
        /// The field of that name; throws for a name that the report file does not declare.
        /// </summary>
        public ParameterField this[string name]
        {
            get
            {
                ParameterField field = Find(f => f.Name == name);
                if (field == null)
                {
                    throw new ArgumentException("The report declares no parameter field " + name + ".", "name");
                }
                return field;
            }
        }
    }

    public class ParameterField
    {
        internal ParameterField(string name)
        {
            Name = name;
            CurrentValues = new ParameterValues();
        }

        public string Name { get; private set; }
        public ParameterValues CurrentValues { get; set; }
    }

    public class ParameterValues : List<ParameterValue>
    {
    }

    public abstract class ParameterValue
    {
    }

    public class ParameterDiscreteValue : ParameterValue
    {
        public object Value { get; set; }
    }

    /// <summary>
    /// Raw paper kinds; the reports cast the configured number to it.
    /// </summary>
    public enum PaperSize
    {
        DefaultPaperSize = 0,
        PaperA4 = 9
    }
}
