/*
 * Widget element that points at a web point by its numeric id; the constructor fixes its type as
 * WebPoint, and the internal setter can replace the id later.
 */
namespace LANVINOR.Backend.Objects.Widgets
{
    public class WebPointWidgetElement : WidgetElement
    {
        public int WebPointID
        {
            get
            {
                return m_webPointId;
            }
            internal set
            {
                m_webPointId = value;
            }
        }

        private int m_webPointId;

        internal WebPointWidgetElement(int pointid) : base(enWidgetElementType.WebPoint)
        {
            m_webPointId = pointid;
        }
    }
}
