/*
 * Way subtype that adds only a text description.
 */
namespace Gasse20.Model
{
    [System.Serializable]
    public class ObstacleArea : Way
    {
        public string Description { get; set; }
    }
}
