/*
 * Builds the rows of a WPF table that compares alley grids, and keeps their texts and colours in
 * step with the user's choices. VMGassennetzAnzeigen owns ItemList. Row 0 holds the grid currently
 * drawn and is skipped by deleteGrid. Six rows taken from bestGrids follow it, and addNewGrid
 * appends more. Each ItemForTable keeps its own copy of the shared settings (transport distance
 * statistic, alley length statistic, comparison row). Its refresh turns the grid's Rating into
 * BindingData text/brush pairs, either as absolute values or as differences against the comparison
 * row. Every change to a setting or to the drawn grid is pushed to all rows, and each row
 * recomputes itself.
 */
using Gasse20.Model;
using System;
using System.Collections.ObjectModel;
using IFFMvvmLib;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace DatenBeispieleAnzeigen.ViewModels
{
    /// <summary>
    /// Holds the shared display settings and forwards each change to every row, so all rows are
    /// always rendered with the same statistic and the same comparison row.
    /// </summary>
    public class VMGassennetzAnzeigen : ObservableObject
    {
        /// <summary>
        /// Row 0 is the currently drawn grid, created or updated by changedVisualizedGrid; the rows
        /// after it are best grids or user-added grids.
        /// </summary>
        public ObservableCollection<ItemForTable> ItemList { get; set; }
        /// <summary>
        /// The row that all others are measured against, or null for absolute values. Set it
        /// through gridForComparisonChanged, not directly, so existing rows receive the new
        /// reference; addNewGrid passes the current value to new rows.
        /// </summary>
        public ItemForTable gridForComparison { get; set; }
        private ComboBoxChoice cbTransportdistance { get; set; }
        /// <summary>
        /// Set to mean in the constructor and never changed afterwards, so every row shows the mean
        /// alley length.
        /// </summary>
        private ComboBoxChoice cbAlleyLength { get; set; }
        private bestGridsCollection bestGrids { get; set; }
        /// <summary>
        /// Order matters: the transport statistic and alley length statistic must be set before the
        /// first row is built, because each ItemForTable copies them at construction.
        /// gridForComparison is still null here, so all initial rows show absolute values. The
        /// ComboBox is only read; passing it by ref does not change it.
        /// </summary>
        public VMGassennetzAnzeigen(ref ComboBox _cbTransportdistance, AlleyGrid _grid, int _indexAngle, int _indexShiftment, bestGridsCollection _bestGrids)
        {
            bestGrids = _bestGrids;
            ItemList = new ObservableCollection<ItemForTable>();
            // ItemList is still empty, so this call only maps the ComboBox index and updates no
            // rows.
            ComboBoxChoiceChanged(ref _cbTransportdistance);
            cbAlleyLength = ComboBoxChoice.mean;
            // With the list empty this adds row 0, flagged as the first item, before the best-grid
            // rows are appended.
            changedVisualizedGrid(_grid, _indexAngle, _indexShiftment);

            // Adds one row for each of the six entries in bestGrids, each giving its designation,
            // grid, and angle and shift indices, in a fixed order after row 0.
            ItemList.Add(new ItemForTable(false, bestGrids.besteNetzErschliessung.gridDesignation, gridForComparison, bestGrids.besteNetzErschliessung.grid, bestGrids.besteNetzErschliessung.winkelIndex, bestGrids.besteNetzErschliessung.verschiebungIndex, cbTransportdistance, cbAlleyLength));
            ItemList.Add(new ItemForTable(false, bestGrids.besteNetzRueckeentfernung.gridDesignation, gridForComparison, bestGrids.besteNetzRueckeentfernung.grid, bestGrids.besteNetzRueckeentfernung.winkelIndex, bestGrids.besteNetzRueckeentfernung.verschiebungIndex, cbTransportdistance, cbAlleyLength));
            ItemList.Add(new ItemForTable(false, bestGrids.besteNetzVerlustProdFl.gridDesignation, gridForComparison, bestGrids.besteNetzVerlustProdFl.grid, bestGrids.besteNetzVerlustProdFl.winkelIndex, bestGrids.besteNetzVerlustProdFl.verschiebungIndex, cbTransportdistance, cbAlleyLength));
            ItemList.Add(new ItemForTable(false, bestGrids.besteNetzBefahrungsinten.gridDesignation, gridForComparison, bestGrids.besteNetzBefahrungsinten.grid, bestGrids.besteNetzBefahrungsinten.winkelIndex, bestGrids.besteNetzBefahrungsinten.verschiebungIndex, cbTransportdistance, cbAlleyLength));
            ItemList.Add(new ItemForTable(false, bestGrids.besteNetzWindrichtung.gridDesignation, gridForComparison, bestGrids.besteNetzWindrichtung.grid, bestGrids.besteNetzWindrichtung.winkelIndex, bestGrids.besteNetzWindrichtung.verschiebungIndex, cbTransportdistance, cbAlleyLength));
            ItemList.Add(new ItemForTable(false, bestGrids.besteNetzGesamtKosten.gridDesignation, gridForComparison, bestGrids.besteNetzGesamtKosten.grid, bestGrids.besteNetzGesamtKosten.winkelIndex, bestGrids.besteNetzGesamtKosten.verschiebungIndex, cbTransportdistance, cbAlleyLength));
        }

        /// <summary>
        /// Appends a non-first row built with the current settings and comparison row. The
        /// visualizedGrid argument is not read.
        /// </summary>
        public void addNewGrid(bool visualizedGrid, string _gridName, AlleyGrid grid, int indexAngle, int indexShiftment)
        {
            string gridName = _gridName;

            // Only the exact empty string triggers auto-naming; a null or whitespace name is
            // stored as given.
            if (gridName == "")
            {
                int suffix = 1;
                // Tries suffixes 1, 2, 3… and takes the first name not already used by any row.
                // For example, with "Gassennetz (1)" and "Gassennetz (3)" present, suffix 1 is
                // taken, 2 is free, so the result is "Gassennetz (2)".
                while (true)
                {
                    bool contains = false;
                    string temp = "Gassennetz (" + suffix.ToString() + ")";
                    foreach (ItemForTable iter in ItemList)
                    {
                        if (iter.gridDesignation == temp)
                        {
                            contains = true;
                            break;
                        }
                    }
                    if (contains == false)
                    {
                        gridName = temp;
                        break;
                    }
                    suffix += 1;
                }
            }

            ItemList.Add(new ItemForTable(false, gridName, gridForComparison, grid, indexAngle, indexShiftment, cbTransportdistance, cbAlleyLength));
        }
        /// <summary>
        /// Removes the row whose reference equals itemToDelete. The item has no custom equality, so
        /// a different row with the same name or indices is not removed.
        /// </summary>
        public void deleteGrid(ItemForTable itemToDelete)
        {
            // Starting at 1 means row 0, the currently drawn grid, can never be removed here.
            for (int i = 1; i < ItemList.Count; i++)
            {
                if (itemToDelete == ItemList[i])
                {
                    ItemList.RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// Updates row 0 in place rather than replacing it, so the row object any other row may
        /// hold as gridForComparison stays the same instance.
        /// </summary>
        public void changedVisualizedGrid(AlleyGrid grid, int indexAngle, int indexShiftment)
        {
            // Only true on the first call from the constructor; every later call goes to the
            // in-place update.
            if (ItemList.Count == 0)
            {
                ItemList.Add(new ItemForTable(true, "aktuell dargestellt", gridForComparison, grid, indexAngle, indexShiftment, cbTransportdistance, cbAlleyLength));
            }
            else
            {   
                ItemList[0].changeEverything(true, "aktuell dargestellt", gridForComparison, grid, indexAngle, indexShiftment, cbTransportdistance, cbAlleyLength);
            }
            // Refreshes every row, not just row 0. If row 0 is the comparison row, its rating data
            // has just changed, so the differences shown by all other rows must be recomputed.
            refresh();
        }
        /// <summary>
        /// Maps the ComboBox position to a statistic and makes every row redisplay transport
        /// distance with it.
        /// </summary>
        public void ComboBoxChoiceChanged(ref ComboBox _cbTransportdistance)
        {
            // The indices 0–3 correspond to the declaration order of ComboBoxChoice: min, max,
            // mean, total.
            int choice = _cbTransportdistance.SelectedIndex;

            switch (choice)
            {
                case 0:
                    cbTransportdistance = ComboBoxChoice.min;
                    break;
                case 1:
                    cbTransportdistance = ComboBoxChoice.max;
                    break;
                case 2:
                    cbTransportdistance = ComboBoxChoice.mean;
                    break;
                case 3:
                    cbTransportdistance = ComboBoxChoice.total;
                    break;
                // An index outside 0–3, such as -1 when nothing is selected, keeps the previous
                // choice; on the first call that is the enum default, min.
                default:
                    break;
            }

            // Each row stores the choice and refreshes itself; an empty list, as during
            // construction, does nothing.
            foreach (ItemForTable iter in ItemList)
            {
                iter.comboBoxChanged(cbTransportdistance);
            }
        }
        /// <summary>
        /// Stores the new comparison row (which may be null) and hands the same reference to every
        /// row, each of which refreshes. A row passed in is compared with itself by indices and
        /// therefore shows absolute values.
        /// </summary>
        public void gridForComparisonChanged(ItemForTable _gridForComparison)
        {
            gridForComparison = _gridForComparison;
            foreach (ItemForTable iter in ItemList)
            {
                iter.gridForComparisonChanged(gridForComparison);
            }
        }
        /// <summary>
        /// Recomputes every row from its stored rating and settings without changing any setting.
        /// </summary>
        public void refresh()
        {
            foreach (ItemForTable iter in ItemList)
            {
                iter.refresh();
            }
        }

        /// <summary>
        /// One table row. It keeps its own copy of the view-model settings and a reference to the
        /// comparison row, and rebuilds all displayed BindingData values whenever one of them
        /// changes.
        /// </summary>
        public class ItemForTable
        {
            private ComboBoxChoice cbTransportdistance { get; set; }
            private ComboBoxChoice cbAlleyLength { get; set; }
            private ItemForTable gridForComparison { get; set; }
            /// <summary>
            /// Marks row 0. Its designation is read-only, its background is highlighted and its
            /// delete button is hidden.
            /// </summary>
            private bool isFirstItem { get; set; }

            public bool gridDesignationReadOnly
            {
                get
                {
                    return isFirstItem;
                }
            }
            /// <summary>
            /// Each read returns a new brush: light slate grey at 20% opacity for row 0,
            /// transparent for every other row.
            /// </summary>
            public SolidColorBrush itemColor
            {
                get
                {
                    if (isFirstItem)
                    {
                        return new SolidColorBrush
                        {
                            Color = Colors.LightSlateGray,
                            Opacity = 0.2
                        };
                    }
                    else
                    {
                        return new SolidColorBrush
                        {
                            Color = Colors.Transparent,
                        };
                    }
                }
            }
            /// <summary>
            /// Hidden, rather than collapsed, keeps the layout space of the button in row 0.
            /// </summary>
            public Visibility deleteButtonVisibility
            {
                get
                {
                    if (isFirstItem)
                    {
                        return Visibility.Hidden;
                    }
                    else
                    {
                        return Visibility.Visible;
                    }
                }
            }

            /// <summary>
            /// Taken from grid.target_criteria when the row is built or updated. It is also read by
            /// other rows that use this row as their comparison.
            /// </summary>
            private Rating RatingData { get; set; }
            /// <summary>
            /// Together with indexShiftment, this identifies the grid variant. refresh uses the
            /// pair to decide whether this row is the comparison grid itself.
            /// </summary>
            public int indexAngle { get; set; }
            public int indexShiftment { get; set; }
            public string gridDesignation { get; set; }


            public BindingData developmentArea { get; set; }
            public BindingData transportDistance { get; set; }
            public BindingData lostOfProdArea { get; set; }
            public BindingData crossingIntensity { get; set; }
            public BindingData deviationOrthogonalWindDirection { get; set; }
            public BindingData alleyDensity { get; set; }
            public BindingData alleyLength { get; set; }
            public BindingData costsDevelopArea { get; set; }
            public BindingData costsTransportDistance { get; set; }
            public BindingData costsLostOfProdArea { get; set; }
            public BindingData costsTotal { get; set; }

            /// <summary>
            /// One displayed cell: a formatted value with its unit, and the brush used to colour
            /// it.
            /// </summary>
            public class BindingData
            {
                /// <summary>
                /// Absolute form: rounds to two decimals and drops trailing zeros, so 3.456 becomes
                /// "3.46 %" and 2.0 becomes "2 %". The colour is always the normal brush.
                /// </summary>
                public BindingData(double currentValue, string unit)
                {
                    double temp = Math.Round(currentValue, 2);
                    this.text = temp.ToString("0.##") + unit;
                    this.color = ColorNormal;
                }
                /// <summary>
                /// Difference form: shows current minus comparison with an explicit sign.
                /// positivResultBetter selects whether an increase is shown green (better) or red
                /// (worse).
                /// </summary>
                public BindingData(double currentValue, string unit, double comparisonValue, bool positivResultBetter)
                {
                    // Rounding happens before the sign test, so a difference of 0.004 rounds to 0
                    // and is shown as an unchanged "0" in the normal colour.
                    double temp = Math.Round((currentValue - comparisonValue), 2);
                    if (temp > 0)
                    {
                        // Uses the default ToString of the current culture. For example, current
                        // 12.347 and comparison 10 give 2.35, shown as "+ 2.35 m" with a
                        // culture-dependent decimal separator.
                        this.text = "+ " + temp.ToString() + unit;
                        if (positivResultBetter)
                        {
                            this.color = ColorBetter;
                        }
                        else
                        {
                            this.color = ColorWorse;
                        }
                    }
                    else if (temp < 0)
                    {
                        // The magnitude is printed after an explicit "- ", so the number never
                        // carries its own minus sign.
                        temp = Math.Abs(temp);
                        this.text = "- " + temp.ToString() + unit;
                        if (positivResultBetter)
                        {
                            this.color = ColorWorse;
                        }
                        else
                        {
                            this.color = ColorBetter;
                        }
                    }
                    else
                    {
                        this.text = temp.ToString("0.##") + unit;
                        this.color = ColorNormal;
                    }
                }
                public string text { get; set; }
                public SolidColorBrush color { get; set; }
                /// <summary>
                /// Field initializers run before the constructor body, so these brushes are already
                /// set when the constructors assign color. Each BindingData creates its own three
                /// brushes.
                /// </summary>
                private readonly SolidColorBrush ColorNormal = new SolidColorBrush
                {
                    Color = Colors.White,
                };
                private readonly SolidColorBrush ColorWorse = new SolidColorBrush
                {
                    Color = Colors.Red
                };
                private readonly SolidColorBrush ColorBetter = new SolidColorBrush
                {
                    Color = Colors.LightGreen
                };
            }

            /// <summary>
            /// Copies all settings, then calls refresh, so every BindingData property is filled
            /// before the row is bound.
            /// </summary>
            public ItemForTable(bool _isFirstItem, string _gridDesignation, ItemForTable _GridForComparison, AlleyGrid grid, int _indexAngle, int _indexShiftment, ComboBoxChoice _cbTransportdistance, ComboBoxChoice _cbAlleyLength)
            {
                gridForComparison = _GridForComparison;
                gridDesignation = _gridDesignation;
                // Keeps a reference to the grid's rating object rather than extracting values, so
                // refresh reads it again each time.
                RatingData = grid.target_criteria;
                indexAngle = _indexAngle;
                indexShiftment = _indexShiftment;
                isFirstItem = _isFirstItem;
                cbTransportdistance = _cbTransportdistance;
                cbAlleyLength = _cbAlleyLength;
                refresh();
            }
            /// <summary>
            /// Same assignments as the constructor, applied to an existing row so that references
            /// to this row held elsewhere, such as in gridForComparison, stay valid.
            /// </summary>
            public void changeEverything(bool _isFirstItem, string _gridDesignation, ItemForTable _GridForComparison, AlleyGrid grid, int _indexAngle, int _indexShiftment, ComboBoxChoice _cbTransportdistance, ComboBoxChoice _cbAlleyLength)
            {
                gridForComparison = _GridForComparison;
                gridDesignation = _gridDesignation;
                RatingData = grid.target_criteria;
                indexAngle = _indexAngle;
                indexShiftment = _indexShiftment;
                isFirstItem = _isFirstItem;
                cbTransportdistance = _cbTransportdistance;
                cbAlleyLength = _cbAlleyLength;
                refresh();
            }
            /// <summary>
            /// Only the transport distance statistic changes here; the alley length choice stays as
            /// it was set at construction.
            /// </summary>
            public void comboBoxChanged(ComboBoxChoice _cbTransportdistance)
            {
                cbTransportdistance = _cbTransportdistance;
                refresh();
            }

            public void gridForComparisonChanged(ItemForTable _gridForComparison)
            {
                gridForComparison = _gridForComparison;
                refresh();
            }

            /// <summary>
            /// Rebuilds every displayed value. It shows absolute values when there is no comparison
            /// row, or when this row has the same angle and shift indices as the comparison row.
            /// Otherwise it shows differences against that row.
            /// </summary>
            public void refresh()
            {
                // The match is made by indices, not by reference, so any row with the same grid
                // variant as the comparison row also shows absolute values.
                if (gridForComparison == null || (indexAngle == gridForComparison.indexAngle && indexShiftment == gridForComparison.indexShiftment))
                {
                    developmentArea = new BindingData(RatingData.Development_area.curent, " %");

                    // Selects one of the four transport distance statistics. For a value outside
                    // the enum, the previous BindingData is kept.
                    switch (cbTransportdistance)
                    {
                        case ComboBoxChoice.min:
                            transportDistance = new BindingData(RatingData.transport_distance.min, " m");
                            break;
                        case ComboBoxChoice.max:
                            transportDistance = new BindingData(RatingData.transport_distance.max, " m");
                            break;
                        case ComboBoxChoice.mean:
                            transportDistance = new BindingData(RatingData.transport_distance.mean, " m");
                            break;
                        case ComboBoxChoice.total:
                            transportDistance = new BindingData(RatingData.transport_distance.total, " m");
                            break;
                        default:
                            break;
                    }

                    lostOfProdArea = new BindingData(RatingData.lost_of_production_area, " m²");
                    crossingIntensity = new BindingData(RatingData.crossing_intensity, " %");
                    // Only the size of the wind deviation is shown; its sign is dropped.
                    deviationOrthogonalWindDirection = new BindingData(Math.Abs(RatingData.deviationOrthogonalWindDirection), " °");
                    alleyDensity = new BindingData(RatingData.alley_density, " m/ha");

                    switch (cbAlleyLength)
                    {
                        case ComboBoxChoice.min:
                            alleyLength = new BindingData(RatingData.alley_lenght.min, " m");
                            break;
                        case ComboBoxChoice.max:
                            alleyLength = new BindingData(RatingData.alley_lenght.max, " m");
                            break;
                        case ComboBoxChoice.mean:
                            alleyLength = new BindingData(RatingData.alley_lenght.mean, " m");
                            break;
                        case ComboBoxChoice.total:
                            alleyLength = new BindingData(RatingData.alley_lenght.total, " m");
                            break;
                        default:
                            break;
                    }

                    costsDevelopArea = new BindingData(RatingData.costs_developArea, " €");
                    costsTransportDistance = new BindingData(RatingData.costs_transportDistance, " €");
                    costsLostOfProdArea = new BindingData(RatingData.costs_lostOfProduction, " €");
                    costsTotal = new BindingData(RatingData.costs_sum,  " €");
                }
                else
                {
                    // Development area is the only value passed true, so only for it does an
                    // increase count as better; for every other value a decrease is better.
                    developmentArea = new BindingData(RatingData.Development_area.curent, " %", gridForComparison.RatingData.Development_area.curent, true);

                    switch (cbTransportdistance)
                    {
                        case ComboBoxChoice.min:
                            transportDistance = new BindingData(RatingData.transport_distance.min, " m", gridForComparison.RatingData.transport_distance.min, false);
                            break;
                        case ComboBoxChoice.max:
                            transportDistance = new BindingData(RatingData.transport_distance.max, " m", gridForComparison.RatingData.transport_distance.max, false);
                            break;
                        case ComboBoxChoice.mean:
                            transportDistance = new BindingData(RatingData.transport_distance.mean, " m", gridForComparison.RatingData.transport_distance.mean, false);
                            break;
                        case ComboBoxChoice.total:
                            transportDistance = new BindingData(RatingData.transport_distance.total, " m", gridForComparison.RatingData.transport_distance.total, false);
                            break;
                        default:
                            break;
                    }

                    lostOfProdArea = new BindingData(RatingData.lost_of_production_area, " m²", gridForComparison.RatingData.lost_of_production_area, false);
                    crossingIntensity = new BindingData(RatingData.crossing_intensity, " %", gridForComparison.RatingData.crossing_intensity, false);
                    // Both sides are compared as absolute values, so deviations of +5° and -5°
                    // count as equal.
                    deviationOrthogonalWindDirection = new BindingData(Math.Abs(RatingData.deviationOrthogonalWindDirection), " °", Math.Abs(gridForComparison.RatingData.deviationOrthogonalWindDirection), false);
                    alleyDensity = new BindingData(RatingData.alley_density, " m/ha", gridForComparison.RatingData.alley_density, false);

                    switch (cbAlleyLength)
                    {
                        case ComboBoxChoice.min:
                            alleyLength = new BindingData(RatingData.alley_lenght.min, " m", gridForComparison.RatingData.alley_lenght.min, false);
                            break;
                        case ComboBoxChoice.max:
                            alleyLength = new BindingData(RatingData.alley_lenght.max, " m", gridForComparison.RatingData.alley_lenght.max, false);
                            break;
                        case ComboBoxChoice.mean:
                            alleyLength = new BindingData(RatingData.alley_lenght.mean, " m", gridForComparison.RatingData.alley_lenght.mean, false);
                            break;
                        case ComboBoxChoice.total:
                            alleyLength = new BindingData(RatingData.alley_lenght.total, " m", gridForComparison.RatingData.alley_lenght.total, false);
                            break;
                        default:
                            break;
                    }

                    costsDevelopArea = new BindingData(RatingData.costs_developArea, " €", gridForComparison.RatingData.costs_developArea, false);
                    costsTransportDistance = new BindingData(RatingData.costs_transportDistance, " €", gridForComparison.RatingData.costs_transportDistance, false);
                    costsLostOfProdArea = new BindingData(RatingData.costs_lostOfProduction, " €", gridForComparison.RatingData.costs_lostOfProduction, false);
                    costsTotal = new BindingData(RatingData.costs_sum, " €", gridForComparison.RatingData.costs_sum, false);
                }
            }
        }
        /// <summary>
        /// The declaration order must stay min, max, mean, total, because ComboBoxChoiceChanged
        /// maps ComboBox indices 0–3 onto it, and min is the default value.
        /// </summary>
        public enum ComboBoxChoice
        {
            min,
            max,
            mean,
            total
        }
    }
}
