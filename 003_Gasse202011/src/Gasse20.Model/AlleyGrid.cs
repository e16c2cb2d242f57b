/*
 * Holds one alley layout together with its scoring. An AlleyGrid stores the orientation angle, the
 * angle and shift indices, the harvester ways, their spacing, a Rating and three polygon sets.
 * Rating keeps plain double scores and costs, two min/max/total/mean groups, and one
 * maximum-versus-current pair. All nested objects that have initialisers are created with the
 * instance, so they are not null right after construction.
 */
using System.Collections.Generic;
using System;

namespace Gasse20.Model
{
    [Serializable]
    public class AlleyGrid
    {
        public double angle { get; set; }
        public int angleIndex { get; set; }
        public int shiftmentIndex { get; set; }
        public List<HarvesterWay> Alley = new List<HarvesterWay>();
        /// <summary>
        /// Nullable, so a grid can exist before its spacing is set; readers must handle null.
        /// </summary>
        public double? Alley_distance_in_meter { get; set; }
        public Rating target_criteria = new Rating();

        public Polygone polyErschließung { get; set; }
        public Polygone polyVerlustFlaeche { get; set; }
        public Polygone testPolys { get; set; }
    }

    [Serializable]
    public class Rating
    {
        public double alley_density {get; set;}
        public double crossing_intensity {get; set;}
        public double lost_of_production_area {get; set;}
        public double deviationOrthogonalWindDirection {get; set;}

        public double costs_developArea {get; set;}
        public double costs_transportDistance {get; set;}
        public double costs_lostOfProduction {get; set;}
        public double costs_sum {get; set;}

        public Rating_subtyp1 alley_lenght = new Rating_subtyp1();
        public Rating_subtyp1 transport_distance = new Rating_subtyp1();
        public Rating_subtyp2 Development_area = new Rating_subtyp2();
    }

    [Serializable]
    public class Rating_subtyp1
    {
        public double min { get; set; }
        public double max { get; set; }
        public double total { get; set; }
        public double mean { get; set; }

    }

    [Serializable]
    public class Rating_subtyp2
    {
        public double max_possible{ get; set; }
        public double curent { get; set; }
    }

}
