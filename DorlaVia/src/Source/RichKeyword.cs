/*
 * Plain data for a keyword entry: name, keyword text, replacement text and type string.
 */
using System;

namespace DorlaVia.Source
{
    public class RichKeyword
    {
        public string Name { get; set; }
        public string Keyword { get; set; }
        public string Replace { get; set; }
        public string Type { get; set; }
    }
}
