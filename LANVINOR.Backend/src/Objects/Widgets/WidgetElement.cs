/*
 * Turns a text entry of the form kind:id into a concrete widget element, and serves as the base
 * that records each element's kind; the static factory returns null when the text cannot be
 * mapped.
 */
using System;

namespace LANVINOR.Backend.Objects.Widgets
{
    /// <summary>
    /// Represents an element (entry) of a composite widget
    /// </summary>
    public abstract class WidgetElement
    {
        #region Properties

        /// <summary>
        /// The type of this widget element
        /// </summary>
        public enWidgetElementType Type { get; internal set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Subclasses pass their own kind here, so Type is set once at construction and can later
        /// be changed only within the assembly.
        /// </summary>
        protected WidgetElement(enWidgetElementType type)
        {
            Type = type;
        }

        #endregion

        #region Public Static methods

        public static WidgetElement CreateWidgetElement(string element)
        {
            if (element != null && element.Length > 0)
            {
                // Kinds are tested in this order, and only the first one whose marker the text
                // contains is tried; a failed number parse in that branch returns null without
                // trying the others.
                if (element.Contains("point:"))
                {
                    // Splitting at the first colon only, so for example "point:42" yields "42" and
                    // a point element with id 42.
                    string[] values = element.Split(new char[] { ':' }, 2);
                    if (values.Length == 2)
                    {
                        if (int.TryParse(values[1], out int pointId))
                        {
                            return new WebPointWidgetElement(pointId);
                        }
                    }
                }
                else if (element.Contains("transformed_value:"))
                {
                    string[] values = element.Split(new char[] { ':' }, 2);
                    if (values.Length == 2)
                    {
                        if (int.TryParse(values[1], out int transformedValueId))
                        {
                            return new WebTransformedValueWidgetElement(transformedValueId);
                        }
                    }
                }
                else if (element.Contains("quick_graph:"))
                {
                    string[] values = element.Split(new char[] { ':' }, 2);
                    if (values.Length == 2)
                    {
                        if (int.TryParse(values[1], out int quickGraphId))
                        {
                            return new WebQuickGraphWidgetElement(quickGraphId);
                        }
                    }
                }
            }

            // Reached for null or empty text, no known marker, or a non-integer id such as
            // "point:abc".
            return null;
        }

        #endregion
    }
}
