/*
 * Draws a scrolling area chart of up to four series on a WPF canvas, with a vertical grid that
 * scrolls, ten horizontal rules and a border. Values enter through the ChartNPoints setters, which
 * run AddValue on the UI thread; AddValue scales each value by ChartMaxYScale and the canvas
 * height, appends it at the right edge and rebuilds that series' polygon with two zero-height end
 * points so the area fills down to the baseline. The grid is scrolled separately by calling
 * MoveGrid. On each size change the canvas is cleared, the new width and height are stored next to
 * their previous values, and RedrawCanvas rebuilds grid, border and all four polygons by scaling
 * from the old size to the new one. AddValue, MakeGridDelta and the size handler share one lock
 * over the point and line lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Cyleno.MP.Toolkit.Logging;

namespace Cyleno.Virt.WPF.UIControlLib
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class Chart : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Exceptions caught throughout this control are written here and are not rethrown to
        /// callers.
        /// </summary>
        protected static readonly ILogger Logger = LoggingProvider.Instance.GetLogger(Tid<Chart>.Instance);

        /// <summary>
        /// Stored points of series 1 in canvas units, oldest first, with X up to the current width
        /// and Y holding the negated scaled value. The four lists share this layout, and the
        /// zero-height end points exist in them only while a polygon is being assigned.
        /// </summary>
        private List<Point> _chart1Point = new List<Point>();
        private List<Point> _chart2Point = new List<Point>();
        private List<Point> _chart3Point = new List<Point>();
        private List<Point> _chart4Point = new List<Point>();
        /// <summary>
        /// Vertical grid lines ordered left to right; MakeGridDelta drops from the front and
        /// appends at the back.
        /// </summary>
        private List<Line> _vLines = new List<Line>();
        /// <summary>
        /// Horizontal rules, replaced by a new set on every redraw.
        /// </summary>
        private List<Line> _hLines = new List<Line>();

        /// <summary>
        /// Guards AddValue, MakeGridDelta and the size handler; Monitor locks are reentrant, and
        /// RedrawCanvas runs inside the handler's lock.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Previous height and width, saved by the FHeight and FWidth setters; DrawGrid and
        /// RecalculateLine divide by them to rescale existing geometry to the new size.
        /// </summary>
        private double _oldfHeight;
        private double _oldfWidth;
        /// <summary>
        /// NaN until the first layout height is stored.
        /// </summary>
        private double _fHeight = double.NaN;
        /// <summary>
        /// Starting width; divided by 20 points and 8 grid cells it matches the default step of 12
        /// and spacing of 30 below.
        /// </summary>
        private double _fWidth = 240;
        private int _count = 0;

        /// <summary>
        /// Value that maps to the full chart height in AddValue.
        /// </summary>
        private int _yScale = 100;

        /// <summary>
        /// Horizontal distance between consecutive values, recomputed as FWidth / _pointsNumber
        /// when the width changes.
        /// </summary>
        private double _decrement = 12;
        /// <summary>
        /// Number of grid cells across the width.
        /// </summary>
        private double _gridNumber = 8;
        private double _pointsNumber = 20;
        /// <summary>
        /// Distance between vertical grid lines, recomputed as FWidth / _gridNumber when the width
        /// changes.
        /// </summary>
        private double _gridDecrement = 30;

        private Line _lastVLine;
        /// <summary>
        /// These brushes are read only for their colors; each drawn line gets its own new brush, so
        /// a change here shows only on lines drawn afterwards.
        /// </summary>
        private SolidColorBrush _gridcolor = new SolidColorBrush();
        private SolidColorBrush _bordercolor = new SolidColorBrush();
        private SolidColorBrush _y1color = new SolidColorBrush();
        private SolidColorBrush _y2color = new SolidColorBrush();

        public event PropertyChangedEventHandler PropertyChanged;

        public Chart()
        {
            try
            {
                // pl1 to pl4, canvas, label1 and the legend swatches exist only after this call,
                // so every later line depends on it.
                InitializeComponent();
                _chart1Point = new List<Point>();
                _chart2Point = new List<Point>();
                _chart3Point = new List<Point>();
                _chart4Point = new List<Point>();

                // Fills are partly transparent so overlapping series areas stay visible.
                pl1.Fill = new SolidColorBrush(Color.FromArgb(190, 247, 247, 255));
                pl2.Fill = new SolidColorBrush(Color.FromArgb(125, 222, 231, 247));
                pl3.Fill = new SolidColorBrush(Color.FromArgb(125, 247, 243, 247));
                pl4.Fill = new SolidColorBrush(Color.FromArgb(125, 255, 243, 239));

                // Set through the properties so the legend swatches receive the same brushes.
                Y1Color = new SolidColorBrush(new Color {A = 255, R = 16, G = 125, B = 189});
                Y2Color = new SolidColorBrush(new Color {A = 255, R = 16, G = 125, B = 189});
                _gridcolor = new SolidColorBrush(new Color {A = 255, R = 222, G = 235, B = 247});
                _bordercolor = new SolidColorBrush(new Color {A = 255, R = 16, G = 125, B = 189});
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Empties the stored points of all four series without taking the lock or touching the
        /// polygons; the drawn shapes stay until the next value or resize redraws them.
        /// </summary>
        public void ClearAllBuffers()
        {
            _chart1Point.Clear();
            _chart2Point.Clear();
            _chart3Point.Clear();
            _chart4Point.Clear();
        }

        /// <summary>
        /// Scrolls the vertical grid one value step left. With width 240 (step 12, spacing 30) the
        /// lines start at 30 to 240; after two calls the first sits at 6 and is removed on the
        /// third, while the last has moved 240, 228, 216, 204 and, since 204 &lt; 210, a new line
        /// is added at 234.
        /// </summary>
        public void MakeGridDelta()
        {
            try
            {
                lock (_lock)
                {
                    if(_count == 3) {_count = 0;}
                    // This needs at least one vertical line from DrawGrid. With none, the index
                    // throws and the call only logs.
                    Line firstLine = _vLines[0];
                    // Only the first line is tested, so at most one line leaves per call.
                    if (firstLine.X1 - _decrement <= 0)
                    {
                        _vLines.Remove(firstLine);

                        canvas.Children.Remove(firstLine);
                    }
                    foreach (Line vLine in _vLines)
                    {
                        vLine.X1 = vLine.X1 - _decrement;
                        vLine.X2 = vLine.X2 - _decrement;
                    }
                    _lastVLine = _vLines.Last();
                    // A new line is placed one spacing right of the last once the gap to the right
                    // edge is larger than a spacing.
                    if (_lastVLine.X1 < FWidth - _gridDecrement)
                    {
                        Line newLine = new Line
                                         {
                                             X1 = _gridDecrement + _lastVLine.X1,
                                             X2 = _gridDecrement + _lastVLine.X2,
                                             Y1 = FHeight - 0.5,
                                             Y2 = 0.5,
                                             HorizontalAlignment = HorizontalAlignment.Left,
                                             VerticalAlignment = VerticalAlignment.Top,
                                             StrokeThickness = 1,
                                             Stroke = new SolidColorBrush(Color.FromArgb(_gridcolor.Color.A, _gridcolor.Color.R, _gridcolor.Color.G, _gridcolor.Color.B))
                                         };

                        canvas.Children.Add(newLine);
                        _vLines.Add(newLine);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex.ToString());
            }
            finally
            {
                // Counts every call, failed ones included.
                _count++;
            }
        }

        /// <summary>
        /// Builds the grid on first use and afterwards rescales the same vertical lines to the new
        /// size; the horizontal rules are always recreated.
        /// </summary>
        private void DrawGrid()
        {
            try
            {
                if ((_vLines == null) || (_vLines.Count == 0))
                {
                    _vLines = new List<Line>();
                    // Starting at 1 puts no line at X = 0; width 240 gives lines at 30, 60 and so
                    // on up to 240.
                    for (int i = 1; i <= _gridNumber; i++)
                    {
                        Line vLine = new Line
                                         {
                                             X1 = _gridDecrement * i,
                                             X2 = _gridDecrement * i,
                                             Y1 = FHeight - 0.5,
                                             Y2 = 0.5,
                                             HorizontalAlignment = HorizontalAlignment.Left,
                                             VerticalAlignment = VerticalAlignment.Top,
                                             StrokeThickness = 1,
                                             Stroke = new SolidColorBrush(Color.FromArgb(_gridcolor.Color.A, _gridcolor.Color.R, _gridcolor.Color.G, _gridcolor.Color.B))
                                         };
                        canvas.Children.Add(vLine);
                        _vLines.Add(vLine);
                    }
                    _lastVLine = _vLines.Last();
                }
                else
                {
                    foreach (Line vLine in _vLines)
                    {
                        // Width 240 to 480 moves a line at 90 to 180. Lines are re-added because
                        // the size handler cleared the canvas; adding a line that still has a
                        // parent would throw.
                        vLine.X1 = vLine.X1*FWidth/_oldfWidth;
                        vLine.X2 = vLine.X2*FWidth/_oldfWidth;

                        vLine.Y1 = FHeight - 0.5;
                        vLine.Y2 = 0.5;

                        canvas.Children.Add(vLine);
                    }
                    _lastVLine = _vLines.Last();
                }
                _hLines = new List<Line>();
                // Rules sit at FHeight / 10 * i for i = 0 to 9, so height 200 gives 0 to 180: the
                // top edge gets a rule, the bottom does not.
                for (int i = 0; i < 10; i++)
                {
                    Line hLine = new Line
                                    {
                                        X1 = 0,
                                        X2 = FWidth,
                                        Y1 = (FHeight/10)*i,
                                        Y2 = (FHeight/10)*i,
                                        HorizontalAlignment = HorizontalAlignment.Left,
                                        VerticalAlignment = VerticalAlignment.Top,
                                        StrokeThickness = 1,
                                        Stroke = new SolidColorBrush(Color.FromArgb(_gridcolor.Color.A, _gridcolor.Color.R, _gridcolor.Color.G, _gridcolor.Color.B))
                                    };
                    canvas.Children.Add(hLine);
                    _hLines.Add(hLine);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex.ToString());
            }
        }

        private void DrawBorder()
        {
            try
            {
                // Removing and re-adding makes BorderRectangle the last canvas child, so it is
                // drawn above the grid and polygons added earlier.
                canvas.Children.Remove(BorderRectangle);
                BorderRectangle.Stroke = new SolidColorBrush(Color.FromArgb(_bordercolor.Color.A, _bordercolor.Color.R, _bordercolor.Color.G, _bordercolor.Color.B));
                BorderRectangle.SnapsToDevicePixels = true;
                BorderRectangle.Stretch = Stretch.Fill;
                BorderRectangle.SetValue(RenderOptions.EdgeModeProperty, EdgeMode.Aliased);
                canvas.Children.Add(BorderRectangle);
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Called only from the size handler after the canvas is cleared and the polygons are
        /// re-added. Series 1 and 2 use opaque copies of Y1Color and Y2Color; series 3 and 4 use
        /// fixed colors.
        /// </summary>
        private void RedrawCanvas()
        {
            DrawGrid();
            DrawBorder();

            RecalculateLine(ref _chart1Point, pl1, new SolidColorBrush(Color.FromArgb(255, Y1Color.Color.R, Y1Color.Color.G, Y1Color.Color.B)));
            RecalculateLine(ref _chart2Point, pl2, new SolidColorBrush(Color.FromArgb(255, Y2Color.Color.R, Y2Color.Color.G, Y2Color.Color.B)));
            RecalculateLine(ref _chart3Point, pl3, new SolidColorBrush(Color.FromArgb(255, 148, 40, 181)));
            RecalculateLine(ref _chart4Point, pl4, new SolidColorBrush(Color.FromArgb(255, 165, 77, 0)));
        }

        /// <summary>
        /// Rebuilds a series for a new size: the newest point goes to the right edge and each older
        /// one a step further left, with Y scaled by FHeight / _oldfHeight. Width 240 and three
        /// points give X 216, 228, 240; height 200 to 100 turns Y -80 into -40. Old X values are
        /// discarded.
        /// </summary>
        private void RecalculateLine(ref List<Point> points, Polygon pl, Brush brush)
        {
            try
            {
                List<Point> list = new List<Point>();
                int i = 0;
                for (int j = (points.Count - 1); j >= 0; j--)
                {
                    list.Insert(0, new Point(FWidth - i*_decrement, points[j].Y*FHeight/_oldfHeight));
                    i++;
                }
                // Twenty-one points span 20 steps, so the oldest lands at X = 0. It is moved to X
                // = 1 to match the placement used in AddValue.
                if (list.Count == 21)
                {
                    if (list[0].X < 0.5)
                    {
                        Point oldest = list[0];
                        oldest.Offset(1, 0);
                        list.Remove(list[0]);
                        list.Insert(0, oldest);
                    }
                }
                // As points is passed by ref, this replaces the caller's field; the inserts below
                // change this same list and are undone at the end.
                points = list;
                if (list.Count > 0)
                {
                    // Points at Y = 0 under the first and last data points close the polygon down
                    // to the baseline.
                    list.Insert(0, new Point(list[0].X, 0));
                    list.Add(new Point(list[list.Count - 1].X, 0));
                }
                pl.Points = new PointCollection(list);
                pl.Stroke = brush;
                if (list.Count > 0)
                {
                    list.RemoveAt(0);
                    list.RemoveAt(list.Count - 1);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Appends one value to a series and redraws its polygon, all under _lock.
        /// </summary>
        private void AddValue(double value, List<Point> chartPoint, Brush brush, Polygon pl)
        {
            try
            {
                lock (_lock)
                {
                    // The polygon is taken off the canvas and added back at the end, which makes
                    // it the last child.
                    canvas.Children.Remove(pl);

                    // Height 200 and scale 100: value 50 gives d = 100 and a point at (FWidth,
                    // -100); value 150 gives 300, clamped to 200. Only the top is clamped, so a
                    // negative value gives a positive Y.
                    double d = value/_yScale*FHeight;
                    if (d > FHeight)
                    {
                        d = FHeight;
                    }
                    Point newPoint = new Point(FWidth, -d);
                    int i = 0;
                    // The loop walks a copy because it inserts into and removes from chartPoint.
                    Point[] points = new Point[chartPoint.Count];
                    chartPoint.CopyTo(points);
                    foreach (Point point in points)
                    {
                        // A point is kept while its rounded X is at least the rounded step: with
                        // step 12, X 12 stays (12 - 12 = 0) and X 11.4 rounds to 11 and is
                        // dropped.
                        if ((Math.Round(point.X, 0) - Math.Round(_decrement, 0)) >= 0)
                        {
                            if ((point.X - _decrement) <= 1)
                            {
                                point.Offset(-point.X + 1, 0);
                            }
                            else
                            {
                                point.Offset(-_decrement, 0);
                            }
                            chartPoint.RemoveAt(i);
                            chartPoint.Insert(i, point);
                        }
                        else
                        {
                            chartPoint.Remove(point);
                            // Stepped back so the index tracks the shortened list.
                            i--;
                        }
                        i++;
                    }
                    chartPoint.Add(newPoint);
                    // Same baseline pair as in RecalculateLine, so the area closes down to Y = 0.
                    chartPoint.Insert(0, new Point(chartPoint[0].X, 0));
                    chartPoint.Add(new Point(chartPoint[chartPoint.Count - 1].X, 0));
                    if (pl != null)
                    {
                        pl.StrokeThickness = 1;
                        pl.Points = new PointCollection(chartPoint);
                        pl.Stroke = brush;
                        pl.SnapsToDevicePixels = true;
                        pl.StrokeStartLineCap = PenLineCap.Round;
                        pl.StrokeEndLineCap = PenLineCap.Round;
                        pl.StrokeLineJoin = PenLineJoin.Round;
                        pl.FillRule = FillRule.Nonzero;
                    }
                    // The baseline pair is removed even when pl is null, so the stored list keeps
                    // only data points.
                    chartPoint.RemoveAt(0);
                    chartPoint.RemoveAt(chartPoint.Count - 1);
                    if (pl != null)
                    {
                        canvas.Children.Add(pl);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex.ToString());
            }
        }

        public void MoveGrid()
        {
            // The grid scrolls by the same step that AddValue shifts points. This is not
            // dispatched, so call it on the UI thread.
            MakeGridDelta();
            // The border is re-added after any new grid line so it stays on top.
            DrawBorder();
        }

        /// <summary>
        /// Read by DrawGrid and MakeGridDelta only for its color; lines already drawn keep their
        /// old color.
        /// </summary>
        public SolidColorBrush ChartGridColor
        {
            get { return _gridcolor; }
            set { _gridcolor = value; }
        }

        /// <summary>
        /// Read by DrawBorder, so a new color shows on its next call.
        /// </summary>
        public SolidColorBrush ChartBorderColor
        {
            get { return _bordercolor; }
            set { _bordercolor = value; }
        }

        /// <summary>
        /// Series 1 feed: each write appends one value, and reading returns the newest value rather
        /// than a stored setting.
        /// </summary>
        public double Chart1Points
        {
            get
            {
                if (_chart1Point.Count != 0)
                {
                    // This inverts the scaling in AddValue: Y = -100 with height 200 and scale 100
                    // returns 50. It uses the current height and scale, and returns NaN before any
                    // value arrives.
                    return -(_chart1Point[_chart1Point.Count - 1].Y/FHeight)*_yScale;
                }
                return double.NaN;
            }
            set
            {
                try
                {

                    // Dispatcher.Invoke runs AddValue on the UI thread and blocks the caller until
                    // it finishes, so values can be set from worker threads.
                    Dispatcher.Invoke(() => AddValue(value, _chart1Point, new SolidColorBrush(Color.FromArgb(255, Y1Color.Color.R, Y1Color.Color.G, Y1Color.Color.B)), pl1));
                }
                catch (Exception ex)
                {
                    Logger.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Write-only; values go through AddValue one by one in list order. Unlike the single-value
        /// setters it does not use Dispatcher, so set it on the UI thread. A null list makes the
        /// List constructor throw, and the error is only logged.
        /// </summary>
        public List<double> Chart1PointArray
        {
            set
            {
                try
                {
                    List<double> values = new List<double>(value);
                    foreach (double d in values)
                    {
                        AddValue(d, _chart1Point, new SolidColorBrush(Color.FromArgb(255, Y1Color.Color.R, Y1Color.Color.G, Y1Color.Color.B)), pl1);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLine(ex.ToString());
                }
            }
        }

        public SolidColorBrush Y1Color
        {
            get
            {
                return _y1color;
            }
            // The legend swatch changes at once; the polygon stroke follows on the next value or
            // redraw.
            set
            {
                _y1color = value;
                Chart1Line1Fill.Fill = value;
            }
        }

        /// <summary>
        /// Area fill of the series 1 polygon.
        /// </summary>
        public Brush Y1Fill
        {
            get { return pl1.Fill; }
            set { pl1.Fill = value; }
        }

        public Brush Y2Fill
        {
            get { return pl2.Fill; }
            set { pl2.Fill = value; }
        }

        public SolidColorBrush Y2Color
        {
            get
            {
                return _y2color;
            }
            set
            {
                _y2color = value;
                Chart2Line1Fill.Fill = value;
            }
        }

        /// <summary>
        /// Works like Chart1Points for series 2, with its stroke taken from Y2Color.
        /// </summary>
        public double Chart2Points
        {
            get
            {
                if (_chart2Point.Count != 0)
                {
                    return -(_chart2Point[_chart2Point.Count - 1].Y/FHeight)*_yScale;
                }
                return double.NaN;
            }
            set
            {
                try
                {

                    Dispatcher.Invoke(() => AddValue(value, _chart2Point, new SolidColorBrush(Color.FromArgb(255, Y2Color.Color.R, Y2Color.Color.G, Y2Color.Color.B)), pl2));
                }
                catch (Exception ex)
                {
                    Logger.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Series 3 and 4 use fixed stroke colors that no property changes.
        /// </summary>
        public double Chart3Points
        {
            get
            {
                if (_chart3Point.Count != 0)
                {
                    return -(_chart3Point[_chart3Point.Count - 1].Y/FHeight)*_yScale;
                }
                return double.NaN;
            }
            set
            {
                try
                {
                    Dispatcher.Invoke(() => AddValue(value, _chart3Point, new SolidColorBrush(Color.FromArgb(255, 148, 40, 181)), pl3));
                }
                catch (Exception ex)
                {
                    Logger.WriteLine(ex.ToString());
                }
            }
        }
        public double Chart4Points
        {
            get
            {
                if (_chart4Point.Count != 0)
                {
                    return -(_chart4Point[_chart4Point.Count - 1].Y/FHeight)*_yScale;
                }
                return double.NaN;
            }
            set
            {
                try
                {
                    Dispatcher.Invoke(() => AddValue(value, _chart4Point, new SolidColorBrush(Color.FromArgb(255, 165, 77, 0)), pl4));
                }
                catch (Exception ex)
                {
                    Logger.WriteLine(ex.ToString());
                }
            }
        }

        public int ChartMaxYScale
        {
            get { return _yScale; }
            set
            {
                // Zero or negative scales are ignored, so AddValue never divides by zero. Stored
                // points keep their pixel height.
                if (value > 0)
                {
                    _yScale = value;
                }
            }
        }

        public string ChartLabel
        {
            get { return label1.Text; }
            set { label1.Text = value; }
        }

        /// <summary>
        /// Number of value steps across the width. _decrement is FWidth / 20 after a resize and 12
        /// with the starting width 240, so this is 20 in both cases; Convert.ToInt32 rounds to the
        /// nearest integer, ties to even.
        /// </summary>
        public int ChartPointsCountInX
        {
            get
            {
                if (_decrement > 0)
                {
                    return Convert.ToInt32(FWidth/_decrement);
                }
                return 0;
            }
        }

        private double FHeight
        {
            set
            {
                // NaN is ignored, so _oldfHeight holds the previous accepted height, or NaN after
                // the first one.
                if (!(double.IsNaN(value)))
                {
                    _oldfHeight = _fHeight;
                    _fHeight = value;
                }
            }
            get { return _fHeight; }
        }

        private double FWidth
        {
            set
            {
                if (!(double.IsNaN(value)))
                {
                    _oldfWidth = _fWidth;
                    _fWidth = value;
                    if (!(double.IsNaN(_oldfWidth)))
                    {
                        // Width 400 gives step 20 and grid spacing 50. _fWidth starts at 240 and
                        // only non-NaN values are stored, so this test passes on every accepted
                        // width.
                        _decrement = _fWidth/_pointsNumber;
                        _gridDecrement = _fWidth/_gridNumber;
                    }
                }
            }
            get { return _fWidth; }
        }

        public FontFamily ChartLabelFamily
        {
            get { return label1.FontFamily; }
            set { label1.FontFamily = value; }
        }

        public double ChartLabelSize
        {
            get { return label1.FontSize; }
            set { label1.FontSize = value; }
        }

        public FontStyle ChartLabelStyle
        {
            get { return label1.FontStyle; }
            set { label1.FontStyle = value; }
        }

        public FontWeight ChartLabelWeight
        {
            get { return label1.FontWeight; }
            set { label1.FontWeight = value; }
        }

        public Brush ChartLabelFill
        {
            get { return label1.Foreground; }
            set { label1.Foreground = value; }
        }

        /// <summary>
        /// Legend text next to the series 1 swatch.
        /// </summary>
        public string ChartLine1Caption
        {
            get { return Chart1Line1Name.Text; }
            set { Chart1Line1Name.Text = value; }
        }

        public string ChartLine2Caption
        {
            get { return Chart2Line1Name.Text; }
            set { Chart2Line1Name.Text = value; }
        }

        /// <summary>
        /// The getter reads ChartMax only; the setter applies the value to all three axis texts, as
        /// do the size, style, weight and fill properties below.
        /// </summary>
        public FontFamily ChartMaxMinFamily
        {
            get { return ChartMax.FontFamily; }
            set
            {
                ChartMax.FontFamily = value;
                ChartMin.FontFamily = value;
                ChartYMaxCaption.FontFamily = value;
            }
        }

        public double ChartMaxMinSize
        {
            get { return ChartMax.FontSize; }
            set
            {
                ChartMax.FontSize = value;
                ChartMin.FontSize = value;
                ChartYMaxCaption.FontSize = value;
            }
        }

        public FontStyle ChartMaxMinStyle
        {
            get { return ChartMax.FontStyle; }
            set
            {
                ChartMax.FontStyle = value;
                ChartMin.FontStyle = value;
                ChartYMaxCaption.FontStyle = value;
            }
        }

        public FontWeight ChartMaxMinWeight
        {
            get { return ChartMax.FontWeight; }
            set
            {
                ChartMax.FontWeight = value;
                ChartMin.FontWeight = value;
                ChartYMaxCaption.FontWeight = value;
            }
        }

        public Brush ChartMaxMinFill
        {
            get { return ChartMax.Foreground; }
            set
            {
                ChartMax.Foreground = value;
                ChartMin.Foreground = value;
                ChartYMaxCaption.Foreground = value;
            }
        }

        /// <summary>
        /// Display text only; it does not change scaling or point spacing.
        /// </summary>
        public string ChartXMax
        {
            get { return ChartMax.Text; }
            set { ChartMax.Text = value; }
        }

        public string ChartXMin
        {
            get { return ChartMin.Text; }
            set { ChartMin.Text = value; }
        }

        public string ChartYCaption
        {
            get { return ChartYMaxCaption.Text; }
            set { ChartYMaxCaption.Text = value; }
        }

        /// <summary>
        /// The getter reads the series 1 caption; the setter styles both legend captions, as do the
        /// properties below.
        /// </summary>
        public FontFamily ChartLineFillFamily
        {
            get { return Chart1Line1Name.FontFamily; }
            set
            {
                Chart1Line1Name.FontFamily = value;
                Chart2Line1Name.FontFamily = value;
            }
        }

        public double ChartLineFillSize
        {
            get { return Chart1Line1Name.FontSize; }
            set
            {
                Chart1Line1Name.FontSize = value;
                Chart2Line1Name.FontSize = value;
            }
        }

        public FontStyle ChartLineFillStyle
        {
            get { return Chart1Line1Name.FontStyle; }
            set
            {
                Chart1Line1Name.FontStyle = value;
                Chart2Line1Name.FontStyle = value;
            }
        }

        public FontWeight ChartLineFillWeight
        {
            get { return Chart1Line1Name.FontWeight; }
            set
            {
                Chart1Line1Name.FontWeight = value;
                Chart2Line1Name.FontWeight = value;
            }
        }

        public Brush ChartLineFillFill
        {
            get { return Chart1Line1Name.Foreground; }
            set
            {
                Chart1Line1Name.Foreground = value;
                Chart2Line1Name.Foreground = value;
            }
        }

        /// <summary>
        /// Stores sizes and sizes the canvas but draws nothing; the grid, border and polygons are
        /// built only by the size handler.
        /// </summary>
        private void lineChart_Loaded(object sender, RoutedEventArgs e)
        {
            FHeight = row2.ActualHeight;
            FWidth = col1.ActualWidth;
            try
            {
                canvas.Width = col1.ActualWidth;
                canvas.Height = row2.ActualHeight;
                // Pins pl1 to the bottom and right of the canvas; the other polygons get no such
                // attached values here.
                pl1.SetValue(Canvas.BottomProperty, 0.0);
                pl1.SetValue(Canvas.RightProperty, 0.0);
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex.ToString());
            }
        }

        private void lineChart_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            lock (_lock)
            {
                // Sizes are set before the redraw because the setters save the previous values
                // that DrawGrid and RecalculateLine scale by.
                FHeight = row2.ActualHeight;
                FWidth = col1.ActualWidth;
                try
                {
                    canvas.Width = col1.ActualWidth;
                    canvas.Height = row2.ActualHeight;
                    // Clearing detaches the grid lines and border so DrawGrid and DrawBorder can
                    // add the same objects again; the polygons are added first and so lie below
                    // the grid and border.
                    canvas.Children.Clear();
                    canvas.Children.Add(pl1);
                    canvas.Children.Add(pl2);
                    canvas.Children.Add(pl3);
                    canvas.Children.Add(pl4);
                    pl1.SetValue(Canvas.BottomProperty, 0.0);
                    pl1.SetValue(Canvas.RightProperty, 0.0);
                }
                catch (Exception ex)
                {
                    Logger.WriteLine(ex.ToString());
                }
                RedrawCanvas();
            }
        }
    }
}
