/*
 * Point with a description and a MainPointType; the enum's first member, Unknown, is its default
 * value.
 */
using System;

namespace Gasse20.Model
{
    [Serializable]
    public class MainPoint : Point
    {
        public String Description { get; set; }
        public MainPointType Type { get; set; }
    }

    [Serializable]
    public enum MainPointType {Unknown, Landmark, Building, MineInactive, Source, Rock, Cave, Well, PowerLine, DirectionArrow, WholeHook, HalfHook, ShortenedHook, SubdivisionLandmark, neighborAlleyConnectionPoint};
}
