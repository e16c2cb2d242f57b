/*
 * Bundles an AlleyGrid with a designation string and two integer indices; the constructor stores
 * its four arguments unchanged, and every property stays publicly settable afterward.
 */
using Gasse20.Model;

namespace DatenBeispieleAnzeigen
{
    public class BestGrid
    {
        public int winkelIndex { get; set; }
        public int verschiebungIndex { get; set; }
        public string gridDesignation { get; set; }
        public AlleyGrid grid { get; set; }
        public BestGrid(string _gridDesignation,int _winkelIndex, int _verschiebungIndex, AlleyGrid _grid) 
        {
            gridDesignation = _gridDesignation;
            winkelIndex = _winkelIndex;
            verschiebungIndex = _verschiebungIndex;
            grid = _grid;
        }
    }
}
