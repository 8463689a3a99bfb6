namespace Cyleno.MP.Toolkit
{
    public static class MPReferenceConstants
    {
        public static readonly string AlertType = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.OperationalDataTypes/AlertType";
        public static readonly string AvailabilityPercentageType = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.DataProvider/AvailabilityPercentage";
        public static readonly string SystemEntity = "mpinstance://System.Library!System.Entity";
        public static readonly string MPInstanceWithRecursionLevel = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.DataProvider/MPInstanceWithRecursionLevel";
        /// <summary>
        /// This entry refers to the Portal alias and the Portal.Test schema, as does
        /// VicinityNodesAndEdgesDataType below.
        /// </summary>
        public static readonly string BasePerformanceDataType = "xsd://Portal!Portal.Test/BasePerformanceDataType";
        public static readonly string BinaryImageTypeName = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.ImageTypes/BinaryImage";
        public static readonly string DisplayNameValuePairType = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.DataSourceTypes/DisplayNameValuePair";
        /// <summary>
        /// The singular DisplayString sits in the DisplayStrings schema, whereas DisplayStringsType
        /// below names a type in DataSourceTypes. The two are distinct references.
        /// </summary>
        public static readonly string DisplayStringType = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.DisplayStrings/DisplayString";
        public static readonly string DisplayStringsType = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.DataSourceTypes/DisplayStrings";
        public static readonly string EventType = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.OperationalDataTypes/EventType";
        /// <summary>
        /// DataProvider/HealthState differs from OperationalDataTypes_HealthStateType, which names
        /// HealthStateType in OperationalDataTypes. Choose the one matching the schema the data
        /// actually uses.
        /// </summary>
        public static readonly string HealthStateType = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.DataProvider/HealthState";
        public static readonly string HtmlStringType = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.OperationalDataTypes/HtmlStringType";
        public static readonly string OperationalDataTypes_HealthStateType = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.OperationalDataTypes/HealthStateType";
        /// <summary>
        /// The line, bar, column and pie series references and HexColor all share the
        /// ChartDataTypes schema.
        /// </summary>
        public static readonly string LineSeries2DDataType = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.ChartDataTypes/LineSeries2D";
        public static readonly string ManagementPackPropertyType = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.OperationalDataTypes/ManagementPackPropertyType";
        public static readonly string ManagementPackType = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.OperationalDataTypes/ManagementPackType";
        /// <summary>
        /// The value ends in ManagementPackTypeWithIcon, with a word order unlike the field name,
        /// so matching must use the value text.
        /// </summary>
        public static readonly string ManagementPackWithIconType = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.OperationalDataTypes/ManagementPackTypeWithIcon";
        public static readonly string PerformanceDataCollectionType = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.DataProvider/PerformanceDataCollection";
        public static readonly string PerformanceDataSeriesInfoType = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.DataProvider/PerformanceDataSeriesInfo";
        /// <summary>
        /// This performance reference sits in DataSourceTypes rather than DataProvider, as does
        /// PerfCounterWithManagedEntityIdAndPerfRuleInstanceRowIdType.
        /// </summary>
        public static readonly string PerformanceDataSeriesQueryType = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.DataSourceTypes/PerformanceDataSeriesQueryType";
        public static readonly string PerformanceDataStatisticsType = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.DataProvider/PerformanceDataStatistics";
        public static readonly string PerformanceDataType = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.DataProvider/PerformanceData";
        public static readonly string PerfCounterWithManagedEntityIdAndPerfRuleInstanceRowIdType = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.DataSourceTypes/PerfCounterWithManagedEntityIdAndPerfRuleInstanceRowId";
        public static readonly string ResolvedSeriesCollectionType = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.DataSourceTypes/ResolvedSeriesCollectionType";
        public static readonly string SeverityType = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.OperationalDataTypes/SeverityType";
        public static readonly string SeverityWithDisplayNameType = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.OperationalDataTypes/SeverityWithDisplayNameType";
        public static readonly string SortColumnBaseType = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.ColumnType/SortColumnBase";
        public static readonly string SortValueDefinitionType = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.DataSourceTypes/SortValueDefinition";
        public static readonly string ValueDefinitionType = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.DataSourceTypes/ValueDefinition";
        public static readonly string VicinityNodesAndEdgesDataType = "xsd://Portal!Portal.Test/VicinityNodesAndEdgesDataType";
        /// <summary>
        /// This holds exactly the same text as DisplayNameValuePairType, so both fields match the
        /// same type. Changing one does not change the other.
        /// </summary>
        public static readonly string DisplayNameValuePairXSD = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.DataSourceTypes/DisplayNameValuePair";
        public static readonly string GenericPanesDataTypeXSD = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.GenericPanesDataType/GenericPanesData";
        public static readonly string BarSeries2DDataType = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.ChartDataTypes/BarSeries2D";
        public static readonly string ChartDataPointType = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.DataProvider/ChartDataPointType";
        public static readonly string ColumnSeries2DDataType = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.ChartDataTypes/ColumnSeries2D";
        public static readonly string HexColorDataType = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.ChartDataTypes/HexColor";
        public static readonly string PieSeries2DDataType = "xsd://Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.ChartDataTypes/PieSeries2D";
        public static readonly string SeriesFactoryType = "Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.SeriesFactory";
        /// <summary>
        /// The field name says ColorFactory, while the referenced element is ColorConverter.
        /// </summary>
        public static readonly string ColorFactoryType = "Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.ColorConverter";
        public static readonly string DataToSeriesConverterType = "Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.DataToSeriesConverter";
        public static readonly string DataToAxisConverterType = "Microsoft.SystemCenter.Visualization.Library!Microsoft.SystemCenter.Visualization.DataToAxisConverter";
    }
}
