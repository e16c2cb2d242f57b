/*
 * Area subtype that adds nothing to the Area members.
 */
using System;

namespace Gasse20.Model
{
    [Serializable]
    public class ForwarderArea : Area
    {
    }
}
