/*
 * Way subtype that adds no members to Way.
 */
namespace Gasse20.Model
{
    [System.Serializable]
    public class ForwarderWay : Way
    {

    }
}
