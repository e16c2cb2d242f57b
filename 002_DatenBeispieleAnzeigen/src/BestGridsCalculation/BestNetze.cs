/*
 * Finds, across a jagged array of generated alley grids, the grid that scores best on each of
 * eight target criteria, and keeps each winner as a labelled BestGrid. A single pass over every
 * grid updates, for each criterion, a running best value and the [outer, inner] position of the
 * grid holding it. After the pass, each stored position is used to read the grid back and wrap it
 * with its label. Six criteria keep the first grid that reaches the best value. Crossing intensity
 * and wind deviation break ties by the larger developed area.
 */
using DatenBeispieleAnzeigen;
using Gasse20.Model;
using System;

namespace DatenBeispieleAnzeigen
{    
    /// <summary>
    /// The constructor fills all eight properties, and each one holds the winning grid together
    /// with its position in the input array.
    /// </summary>
    public class bestGridsCollection
    {

        public BestGrid besteNetzErschliessung { get; set; }
        public BestGrid besteNetzRueckeentfernung { get; set; }
        public BestGrid besteNetzVerlustProdFl { get; set; }
        public BestGrid besteNetzBefahrungsinten { get; set; }
        /// <summary>
        /// The winner here has the smallest absolute deviationOrthogonalWindDirection, so
        /// deviations of -3 and +3 count as equal.
        /// </summary>
        public BestGrid besteNetzWindrichtung { get; set; }
        public BestGrid besteNetzGassendichte { get; set; }
        public BestGrid besteNetzGassenlänge { get; set; }
        public BestGrid besteNetzGesamtKosten { get; set; }


        /// <summary>
        /// grids must be non-null and grids[0] must hold at least one element. Every position
        /// starts at [0,0], so if no grid ever beats a starting value, grids[0][0] is reported. If
        /// grids or grids[0] is empty, reading a grid by index throws IndexOutOfRangeException.
        /// Inner arrays may differ in length, because each inner loop uses its own Length.
        /// </summary>
        public bestGridsCollection(AlleyGrid[][] grids)
        {
            //Relevante Grids definieren
            int[] indexBesteGassendichte = new int[2];
            int[] indexBesteGassenlänge = new int[2];
            int[] indexBesteRückeentfernung = new int[2];
            // This holds the position of the grid with the most developed area. The other arrays
            // are named after their own criterion.
            int[] indexBeste = new int[2];
            int[] indexBesteBefahrungsintensität = new int[2];
            int[] indexBesteWindrichtung = new int[2];
            int[] indexBesteVerlustProdFl = new int[2];
            int[] indexBesteKosten = new int[2];


            //Kriterien als Vergleichsgrößen definieren
            double bestGassendichte = double.MaxValue / 2;
            // The minimum criteria start at half of double.MaxValue, so the first grid with any
            // smaller value replaces them. A NaN value never compares lower and leaves the
            // position unchanged.
            double bestGassenlänge = double.MaxValue / 2;
            double bestRückeentfernung = double.MaxValue / 2;
            // The developed area starts at 0, so only a grid with a positive area can be chosen.
            // If every area is 0 or less, grid [0][0] is reported.
            double best = 0;
            double bestBefahrungsintensität = double.MaxValue / 2;

            double bestWindrichtung = double.MaxValue / 2;
            // This holds the developed area of the current wind-direction winner. It is kept
            // alongside the winner so an equal deviation can be compared without reading the grid
            // again.
            double besteProdFl = 0;

            double min_kosten = double.MaxValue / 2;


            double minVerlProdFl = double.MaxValue / 2;
            // i indexes the outer array and z the inner one. The pair is stored as [0]=i and
            // [1]=z, and it is used in that order for the final lookups and for BestGrid.
            for (int i = 0; i < grids.Length; i++)
            {
                for (int z = 0; z < grids[i].Length; z++)
                {

                    
                                    
                                        //bestes Netz mit niedrigster Gassendichte finden
                                        if (grids[i][z].target_criteria.alley_density < bestGassendichte)
                                            {
                                                // Because the test is a strict <, the grid found
                                                // first in outer-then-inner order wins when
                                                // densities tie.
                                                bestGassendichte = grids[i][z].target_criteria.alley_density;
                                                indexBesteGassendichte[0] = i;
                                                indexBesteGassendichte[1] = z;
                                            }
                                        



                                        //bestes Netz mit niedrigster Gassenlänge finden
                                        if (grids[i][z].target_criteria.alley_lenght.total < bestGassenlänge)
                                            {
                                                // This compares the total of alley_lenght, and ties
                                                // keep the earliest grid.
                                                bestGassenlänge = grids[i][z].target_criteria.alley_lenght.total;
                                                indexBesteGassenlänge[0] = i;
                                                indexBesteGassenlänge[1] = z;
                                            }
                                        



                                        // bestes Netz mit niedrigster Rückeentfernung finden
                                        if (grids[i][z].target_criteria.transport_distance.mean < bestRückeentfernung)
                                            {
                                                // This compares the mean transport distance only.
                                                bestRückeentfernung = grids[i][z].target_criteria.transport_distance.mean;
                                                indexBesteRückeentfernung[0] = i;
                                                indexBesteRückeentfernung[1] = z;
                                            }
                                        




                                        //bestes Netz mit höchster Erschließung finden

                                        if (grids[i][z].target_criteria.Development_area.curent > best)
                                            {
                                                best = grids[i][z].target_criteria.Development_area.curent;
                                                indexBeste[0] = i;
                                                indexBeste[1] = z;
                                            }
                                        




                                        //bestes Netz mit geringster Befahrungsintensität finden
                                         if (grids[i][z].target_criteria.crossing_intensity < bestBefahrungsintensität)
                                         {
                                             // A new lower intensity always replaces the winner,
                                             // whatever its developed area.
                                             bestBefahrungsintensität = grids[i][z].target_criteria.crossing_intensity;
                                             indexBesteBefahrungsintensität[0] = i;
                                             indexBesteBefahrungsintensität[1] = z;
                                         }
                                         else if (grids[i][z].target_criteria.crossing_intensity == bestBefahrungsintensität)
                                         {
                                             // When intensities are equal, the grid with more
                                             // developed area wins, and the stored index is read
                                             // back into grids for this comparison. For example,
                                             // intensities 2.5 and 2.5 with areas 40 and 45 leave
                                             // the second grid as winner. A later grid with
                                             // intensity 2.5 and area 45 does not replace it,
                                             // because the test is strict.
                                             if (grids[i][z].target_criteria.Development_area.curent > grids[indexBesteBefahrungsintensität[0]][indexBesteBefahrungsintensität[1]].target_criteria.Development_area.curent)
                                             {
                                                 indexBesteBefahrungsintensität[0] = i;
                                                 indexBesteBefahrungsintensität[1] = z;
                                             }
                                         }
                                


                        





                                        // bestes Netz mit geringster Verlustfläche finden
                                        if (grids[i][z].target_criteria.lost_of_production_area < minVerlProdFl)
                                        {
                                            // Lost production area has no tie-break, unlike
                                            // crossing intensity above, so equal values keep the
                                            // earliest grid.
                                            minVerlProdFl = grids[i][z].target_criteria.lost_of_production_area;
                                            indexBesteVerlustProdFl[0] = i;
                                            indexBesteVerlustProdFl[1] = z;
                                        }
                                        

                                        // bestes Netz mit geringster Windrichtungsabweichung finden
                                        var deviation = Math.Abs(grids[i][z].target_criteria.deviationOrthogonalWindDirection);
                                         // Taking the absolute value makes the sign of the
                                         // deviation irrelevant. For example, -7 and 7 are equal
                                         // and go to the tie branch below.
                                         if (deviation < bestWindrichtung)
                                         {
                                             bestWindrichtung = deviation;
                                             besteProdFl = grids[i][z].target_criteria.Development_area.curent;
                                             indexBesteWindrichtung[0] = i;
                                             indexBesteWindrichtung[1] = z;
                                         }
                                         else if(deviation== bestWindrichtung)
                                         {
                                             // Ties are decided by besteProdFl rather than by
                                             // reading the stored grid. For that reason,
                                             // besteProdFl must be updated together with the index
                                             // in both branches.
                                             if(grids[i][z].target_criteria.Development_area.curent> besteProdFl)
                                             {
                                                 bestWindrichtung = deviation;
                                                 besteProdFl = grids[i][z].target_criteria.Development_area.curent;
                                                 indexBesteWindrichtung[0] = i;
                                                 indexBesteWindrichtung[1] = z;
                                             }
                                         }
                                    
                                


                                        //bestes Netz mit niedrigsten Gesamtkosten
                                        if (grids[i][z].target_criteria.costs_sum < min_kosten)
                                        {
                                            // costs_sum is compared exactly as the grid holds it.
                                            min_kosten = grids[i][z].target_criteria.costs_sum;
                                            indexBesteKosten[0] = i;
                                            indexBesteKosten[1] = z;
                                        }
                                        
                    
                }
            }

            // Each winner is built from a fixed German label, its two indices and the grid read
            // back from the input array at those indices.
            besteNetzErschliessung = new BestGrid("max. Erschließung",indexBeste[0], indexBeste[1], grids[indexBeste[0]][indexBeste[1]]);
            besteNetzRueckeentfernung = new BestGrid("min. Rückeentfernung", indexBesteRückeentfernung[0], indexBesteRückeentfernung[1], grids[indexBesteRückeentfernung[0]][indexBesteRückeentfernung[1]]);
            besteNetzVerlustProdFl = new BestGrid("min. Verlust an Prod.-fläche",indexBesteVerlustProdFl[0], indexBesteVerlustProdFl[1], grids[indexBesteVerlustProdFl[0]][indexBesteVerlustProdFl[1]]);
            besteNetzBefahrungsinten = new BestGrid("min. Befahrungsintens.", indexBesteBefahrungsintensität[0], indexBesteBefahrungsintensität[1], grids[indexBesteBefahrungsintensität[0]][indexBesteBefahrungsintensität[1]]);
            besteNetzWindrichtung = new BestGrid("Abw. von opt. Gassenrichtung.", indexBesteWindrichtung[0], indexBesteWindrichtung[1], grids[indexBesteWindrichtung[0]][indexBesteWindrichtung[1]]);
            besteNetzGassendichte = new BestGrid("min. Gassendichte",indexBesteGassendichte[0], indexBesteGassendichte[1], grids[indexBesteGassendichte[0]][indexBesteGassendichte[1]]);
            besteNetzGassenlänge = new BestGrid("min. Gassenlänge.",indexBesteGassenlänge[0], indexBesteGassenlänge[1], grids[indexBesteGassenlänge[0]][indexBesteGassenlänge[1]]);
            besteNetzGesamtKosten = new BestGrid("min. Kosten",indexBesteKosten[0], indexBesteKosten[1], grids[indexBesteKosten[0]][indexBesteKosten[1]]);

        }

    }
}
