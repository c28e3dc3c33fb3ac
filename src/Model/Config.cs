/*
 * Entry with an id, a title, an icon name and a Type.
 */
using System;

namespace TellaRa.Model
{
    public class Config
    {
        public int Id { get; set; }

        public string Titulo { get; set; }

        public string Icon { get; set; }

        public Type TargetType { get; set; }
    }
}
