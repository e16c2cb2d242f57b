/*
 * Way subtype that adds only the alleyConnected flag.
 */
namespace Gasse20.Model
{
    [System.Serializable]
    public class ForestRoad : Way
    {
        public bool alleyConnected;
    }
}
