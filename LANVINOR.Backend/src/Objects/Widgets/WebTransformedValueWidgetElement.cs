/*
 * Widget element that references a transformed value by id; its constructor always tags it
 * WebTransformedValue, and an internal setter lets the id be reassigned after creation.
 */
namespace LANVINOR.Backend.Objects.Widgets
{
    public class WebTransformedValueWidgetElement : WidgetElement
    {
        public int WebTransformedValueID
        {
            get
            {
                return m_webTransformedValueId;
            }
            internal set
            {
                m_webTransformedValueId = value;
            }
        }
        private int m_webTransformedValueId;

        internal WebTransformedValueWidgetElement(int id) : base(enWidgetElementType.WebTransformedValue)
        {
            m_webTransformedValueId = id;
        }

    }
}
