/*
 * Pairs a backend Site with a SiteType so the two can be handled as one site-list entry.
 */
using LANVINOR.Backend.Objects;
using System;

namespace LANVINOR.Mobile.DataTypes
{
    public class SiteListItem
    {
        public SiteType Type;
        public Site Site;
    }
}
