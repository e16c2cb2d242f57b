/*
 * Collects the setting parameters of a calculation: the alley spacing range and optimum, maximum
 * alley length, angle and shift steps, an optional wind direction with tolerance, harvester
 * capacity and reach, three widths, and three cost factors. alley_Distance is null until it is
 * set.
 */
using System;

namespace Gasse20.Model
{
    [Serializable]
    public class Restriction
    {
        public Range alley_Distance { get; set; }

        public double max_Alley_Lenght { get; set; }

        public double angle_Increment { get; set; }
        public double shift_Increment { get; set; }

        public bool account_Wind { get; set; }
        public double windDirection { get; set; }

        public double deviation_Tolerance { get; set; }

        public double optimal_alley_distance { get; set; }

        public double harvester_transport_capacity { get; set; }
        public double harvester_grab_reach { get; set; }

        public double forwarderWayWidth { get; set; }
        public double forestRoadWidth { get; set; }
        public double alleyWidth { get; set; }

        public double costsLessDevelopArea { get; set; }
        public double costsHigherLostOfProdArea { get; set; }
        public double costsHigherMeanTransportDistance { get; set; }

    }
}
