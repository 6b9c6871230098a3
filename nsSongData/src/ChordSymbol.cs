/*
 * Holds the display and layout data for one chord symbol as plain settable properties with no
 * logic of its own. Suffixes holds further ChordSymbol instances, so symbols can nest into a tree.
 */
using System.Collections.Generic;

namespace nsSongData
{
    /// <summary>
    /// Each property reads and writes its backing field directly with no checks, so any value, null
    /// included, is accepted.
    /// </summary>
    public class ChordSymbol
    {
        private string id;
        private int priority;
        private int orderForUI;
        private string nameForUI;
        private string drawSymbol;
        private string complexityCategory;
        private bool hasParenthesis;
        private int drawingPosition;
        private bool drawHorizontaly;
        /// <summary>
        /// Stays null until assigned, since nothing here creates the list, so readers must check it
        /// before iterating.
        /// </summary>
        private List<ChordSymbol> suffixes;


        public string ID { get { return id; } set { id = value; } }
        public int Priority { get { return priority; } set { priority = value; } }
        public int OrderForUI { get { return orderForUI; } set { orderForUI = value; } }
        public string NameForUI { get { return nameForUI; } set { nameForUI = value; } }
        public string DrawSymbol { get { return drawSymbol; } set { drawSymbol = value; } }
        public string ComplexityCategory { get { return complexityCategory; } set { complexityCategory = value; } }
        public bool HasParenthesis { get { return hasParenthesis; } set { hasParenthesis = value; } }
        public int DrawingPosition { get { return drawingPosition; } set { drawingPosition = value; } }
        public bool DrawHorizontaly { get { return drawHorizontaly; } set { drawHorizontaly = value; } }
        public List<ChordSymbol> Suffixes { get { return suffixes; } set { suffixes = value; } }
    }
}
