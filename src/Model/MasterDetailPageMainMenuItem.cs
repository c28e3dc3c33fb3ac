/*
 * Side menu entry; MasterDetailPageMain creates an instance of TargetType when the entry is
 * chosen.
 */
using System;

namespace TellaRa.Model
{
    public class MasterDetailPageMainMenuItem
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public string Icon { get; set; }

        public Type TargetType { get; set; }
    }
}
