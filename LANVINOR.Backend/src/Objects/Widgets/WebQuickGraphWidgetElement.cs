/*
 * Widget element that references a quick graph by id; the constructor tags it as WebQuickGraph,
 * and internal code may change the id afterwards.
 */
namespace LANVINOR.Backend.Objects.Widgets
{
    public class WebQuickGraphWidgetElement : WidgetElement
    {
        public int WebQuickGraphID
        {
            get
            {
                return m_webQuickGraphId;
            }
            internal set
            {
                m_webQuickGraphId = value;
            }
        }
        private int m_webQuickGraphId;

        internal WebQuickGraphWidgetElement(int id) : base(enWidgetElementType.WebQuickGraph)
        {
            m_webQuickGraphId = id;
        }
    }
}
