namespace QUARONEX.LibViewer {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ResLocalizedExpressions {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ResLocalizedExpressions() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("QUARONEX.LibViewer.ResLocalizedExpressions", typeof(ResLocalizedExpressions).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string Abs_value__Description {
            get {
                return ResourceManager.GetString("Abs_value__Description", resourceCulture);
            }
        }
        
        internal static string Acos_d__Description {
            get {
                return ResourceManager.GetString("Acos_d__Description", resourceCulture);
            }
        }
        
        internal static string add_Description {
            get {
                return ResourceManager.GetString("add_Description", resourceCulture);
            }
        }
        
        internal static string and_Description {
            get {
                return ResourceManager.GetString("and_Description", resourceCulture);
            }
        }
        
        internal static string Area_geometry__Description {
            get {
                return ResourceManager.GetString("Area_geometry__Description", resourceCulture);
            }
        }
        
        internal static string Asin_d__Description {
            get {
                return ResourceManager.GetString("Asin_d__Description", resourceCulture);
            }
        }
        
        internal static string Aspect_input__Description {
            get {
                return ResourceManager.GetString("Aspect_input__Description", resourceCulture);
            }
        }
        
        internal static string Aspect_input_x_y__Description {
            get {
                return ResourceManager.GetString("Aspect_input_x_y__Description", resourceCulture);
            }
        }
        
        internal static string Atan_d__Description {
            get {
                return ResourceManager.GetString("Atan_d__Description", resourceCulture);
            }
        }
        
        internal static string Atan2_y_x__Description {
            get {
                return ResourceManager.GetString("Atan2_y_x__Description", resourceCulture);
            }
        }
        
        internal static string BandCellSizeX_input__Description {
            get {
                return ResourceManager.GetString("BandCellSizeX_input__Description", resourceCulture);
            }
        }
        
        internal static string BandCellSizeY_input__Description {
            get {
                return ResourceManager.GetString("BandCellSizeY_input__Description", resourceCulture);
            }
        }
        
        internal static string BandStatsMax_input__Description {
            get {
                return ResourceManager.GetString("BandStatsMax_input__Description", resourceCulture);
            }
        }
        
        internal static string BandStatsMean_input__Description {
            get {
                return ResourceManager.GetString("BandStatsMean_input__Description", resourceCulture);
            }
        }
        
        internal static string BandStatsMin_input__Description {
            get {
                return ResourceManager.GetString("BandStatsMin_input__Description", resourceCulture);
            }
        }
        
        internal static string BandStatsStd_input__Description {
            get {
                return ResourceManager.GetString("BandStatsStd_input__Description", resourceCulture);
            }
        }
        
        internal static string bigger_Description {
            get {
                return ResourceManager.GetString("bigger_Description", resourceCulture);
            }
        }
        
        internal static string bigger_or_equal_Description {
            get {
                return ResourceManager.GetString("bigger_or_equal_Description", resourceCulture);
            }
        }
        
        internal static string BoundingBoxCenter_geometry__Description {
            get {
                return ResourceManager.GetString("BoundingBoxCenter_geometry__Description", resourceCulture);
            }
        }
        
        internal static string BoundingBoxMax_geometry__Description {
            get {
                return ResourceManager.GetString("BoundingBoxMax_geometry__Description", resourceCulture);
            }
        }
        
        internal static string BoundingBoxMin_geometry__Description {
            get {
                return ResourceManager.GetString("BoundingBoxMin_geometry__Description", resourceCulture);
            }
        }
        
        internal static string break_Description {
            get {
                return ResourceManager.GetString("break_Description", resourceCulture);
            }
        }
        
        internal static string Category_Abs__Sign__Rounding {
            get {
                return ResourceManager.GetString("Category_Abs__Sign__Rounding", resourceCulture);
            }
        }
        
        internal static string Category_Arithmetic_Operators {
            get {
                return ResourceManager.GetString("Category_Arithmetic_Operators", resourceCulture);
            }
        }
        
        internal static string Category_Comparisons {
            get {
                return ResourceManager.GetString("Category_Comparisons", resourceCulture);
            }
        }
        
        internal static string Category_Conditions {
            get {
                return ResourceManager.GetString("Category_Conditions", resourceCulture);
            }
        }
        
        internal static string Category_Constants {
            get {
                return ResourceManager.GetString("Category_Constants", resourceCulture);
            }
        }
        
        internal static string Category_DateTime {
            get {
                return ResourceManager.GetString("Category_DateTime", resourceCulture);
            }
        }
        
        internal static string Category_Exponential {
            get {
                return ResourceManager.GetString("Category_Exponential", resourceCulture);
            }
        }
        
        internal static string Category_Filtering {
            get {
                return ResourceManager.GetString("Category_Filtering", resourceCulture);
            }
        }
        
        internal static string Category_Geometry_Properties {
            get {
                return ResourceManager.GetString("Category_Geometry_Properties", resourceCulture);
            }
        }
        
        internal static string Category_Initialization {
            get {
                return ResourceManager.GetString("Category_Initialization", resourceCulture);
            }
        }
        
        internal static string Category_Input_Info {
            get {
                return ResourceManager.GetString("Category_Input_Info", resourceCulture);
            }
        }
        
        internal static string Category_Join {
            get {
                return ResourceManager.GetString("Category_Join", resourceCulture);
            }
        }
        
        internal static string Category_Logical_Operators {
            get {
                return ResourceManager.GetString("Category_Logical_Operators", resourceCulture);
            }
        }
        
        internal static string Category_Loops {
            get {
                return ResourceManager.GetString("Category_Loops", resourceCulture);
            }
        }
        
        internal static string Category_Min__Max__Mean__Sum {
            get {
                return ResourceManager.GetString("Category_Min__Max__Mean__Sum", resourceCulture);
            }
        }
        
        internal static string Category_NoData_Checking {
            get {
                return ResourceManager.GetString("Category_NoData_Checking", resourceCulture);
            }
        }
        
        internal static string Category_Normal_Computation {
            get {
                return ResourceManager.GetString("Category_Normal_Computation", resourceCulture);
            }
        }
        
        internal static string Category_Output {
            get {
                return ResourceManager.GetString("Category_Output", resourceCulture);
            }
        }
        
        internal static string Category_Output_Info {
            get {
                return ResourceManager.GetString("Category_Output_Info", resourceCulture);
            }
        }
        
        internal static string Category_Random_Numbers {
            get {
                return ResourceManager.GetString("Category_Random_Numbers", resourceCulture);
            }
        }
        
        internal static string Category_RGB_HSV {
            get {
                return ResourceManager.GetString("Category_RGB_HSV", resourceCulture);
            }
        }
        
        internal static string Category_String_Operations {
            get {
                return ResourceManager.GetString("Category_String_Operations", resourceCulture);
            }
        }
        
        internal static string Category_Temporary_Variables {
            get {
                return ResourceManager.GetString("Category_Temporary_Variables", resourceCulture);
            }
        }
        
        internal static string Category_Trigonometry {
            get {
                return ResourceManager.GetString("Category_Trigonometry", resourceCulture);
            }
        }
        
        internal static string Category_Window_Functions {
            get {
                return ResourceManager.GetString("Category_Window_Functions", resourceCulture);
            }
        }
        
        internal static string Category_Without_NoData {
            get {
                return ResourceManager.GetString("Category_Without_NoData", resourceCulture);
            }
        }
        
        internal static string Ceiling_a__Description {
            get {
                return ResourceManager.GetString("Ceiling_a__Description", resourceCulture);
            }
        }
        
        internal static string CellSizeX_Description {
            get {
                return ResourceManager.GetString("CellSizeX_Description", resourceCulture);
            }
        }
        
        internal static string CellSizeY_Description {
            get {
                return ResourceManager.GetString("CellSizeY_Description", resourceCulture);
            }
        }
        
        internal static string Center_geometry__Description {
            get {
                return ResourceManager.GetString("Center_geometry__Description", resourceCulture);
            }
        }
        
        internal static string ClampToPixelType_value__Description {
            get {
                return ResourceManager.GetString("ClampToPixelType_value__Description", resourceCulture);
            }
        }
        
        internal static string conditional_Description {
            get {
                return ResourceManager.GetString("conditional_Description", resourceCulture);
            }
        }
        
        internal static string Contains_str_searchStr__Description {
            get {
                return ResourceManager.GetString("Contains_str_searchStr__Description", resourceCulture);
            }
        }
        
        internal static string continue_Description {
            get {
                return ResourceManager.GetString("continue_Description", resourceCulture);
            }
        }
        
        internal static string Cos_d__Description {
            get {
                return ResourceManager.GetString("Cos_d__Description", resourceCulture);
            }
        }
        
        internal static string Cosh_value__Description {
            get {
                return ResourceManager.GetString("Cosh_value__Description", resourceCulture);
            }
        }
        
        internal static string CreateBoxFilter_size__Description {
            get {
                return ResourceManager.GetString("CreateBoxFilter_size__Description", resourceCulture);
            }
        }
        
        internal static string CreateCircleFilter_size__Description {
            get {
                return ResourceManager.GetString("CreateCircleFilter_size__Description", resourceCulture);
            }
        }
        
        internal static string CreateFilter_width_height_ignoreNoDataAndScale_params_kernel__Description {
            get {
                return ResourceManager.GetString("CreateFilter_width_height_ignoreNoDataAndScale_params_kernel__Description", resourceCulture);
            }
        }
        
        internal static string CreateFilter_width_height_val__Description {
            get {
                return ResourceManager.GetString("CreateFilter_width_height_val__Description", resourceCulture);
            }
        }
        
        internal static string CreateGaussianFilter_size__Description {
            get {
                return ResourceManager.GetString("CreateGaussianFilter_size__Description", resourceCulture);
            }
        }
        
        internal static string CreateInverseDistanceFilter_size__Description {
            get {
                return ResourceManager.GetString("CreateInverseDistanceFilter_size__Description", resourceCulture);
            }
        }
        
        internal static string CreateInverseDistanceFilter_size_exponent__Description {
            get {
                return ResourceManager.GetString("CreateInverseDistanceFilter_size_exponent__Description", resourceCulture);
            }
        }
        
        internal static string Date_year_month_day__Description {
            get {
                return ResourceManager.GetString("Date_year_month_day__Description", resourceCulture);
            }
        }
        
        internal static string DateTime_year_month_day_hour_minute_second__Description {
            get {
                return ResourceManager.GetString("DateTime_year_month_day_hour_minute_second__Description", resourceCulture);
            }
        }
        
        internal static string DateTimeFormat_Description {
            get {
                return ResourceManager.GetString("DateTimeFormat_Description", resourceCulture);
            }
        }
        
        internal static string DecimalNumberFormat_Description {
            get {
                return ResourceManager.GetString("DecimalNumberFormat_Description", resourceCulture);
            }
        }
        
        internal static string DEF_definition_Description {
            get {
                return ResourceManager.GetString("DEF_definition_Description", resourceCulture);
            }
        }
        
        internal static string DEF_Filter_filter_expression_Description {
            get {
                return ResourceManager.GetString("DEF_Filter_filter_expression_Description", resourceCulture);
            }
        }
        
        internal static string divide_Description {
            get {
                return ResourceManager.GetString("divide_Description", resourceCulture);
            }
        }
        
        internal static string E_Description {
            get {
                return ResourceManager.GetString("E_Description", resourceCulture);
            }
        }
        
        internal static string EndPoint_geometry__Description {
            get {
                return ResourceManager.GetString("EndPoint_geometry__Description", resourceCulture);
            }
        }
        
        internal static string EndsWith_str_searchStr__Description {
            get {
                return ResourceManager.GetString("EndsWith_str_searchStr__Description", resourceCulture);
            }
        }
        
        internal static string equals_Description {
            get {
                return ResourceManager.GetString("equals_Description", resourceCulture);
            }
        }
        
        internal static string Exp_d__Description {
            get {
                return ResourceManager.GetString("Exp_d__Description", resourceCulture);
            }
        }
        
        internal static string Filtered_input_filter__Description {
            get {
                return ResourceManager.GetString("Filtered_input_filter__Description", resourceCulture);
            }
        }
        
        internal static string FilteredAt_input_filter_x_y__Description {
            get {
                return ResourceManager.GetString("FilteredAt_input_filter_x_y__Description", resourceCulture);
            }
        }
        
        internal static string FirstSet_a_b__Description {
            get {
                return ResourceManager.GetString("FirstSet_a_b__Description", resourceCulture);
            }
        }
        
        internal static string Floor_d__Description {
            get {
                return ResourceManager.GetString("Floor_d__Description", resourceCulture);
            }
        }
        
        internal static string for_loop_Description {
            get {
                return ResourceManager.GetString("for_loop_Description", resourceCulture);
            }
        }
        
        internal static string GetJoinedValue_joinValue_joinLayer_joinField_valueField__Description {
            get {
                return ResourceManager.GetString("GetJoinedValue_joinValue_joinLayer_joinField_valueField__Description", resourceCulture);
            }
        }
        
        internal static string Height_Description {
            get {
                return ResourceManager.GetString("Height_Description", resourceCulture);
            }
        }
        
        internal static string hsv2rgb_h_s_v_out_r_out_g_out_b__Description {
            get {
                return ResourceManager.GetString("hsv2rgb_h_s_v_out_r_out_g_out_b__Description", resourceCulture);
            }
        }
        
        internal static string if_then_Description {
            get {
                return ResourceManager.GetString("if_then_Description", resourceCulture);
            }
        }
        
        internal static string if_then_else_Description {
            get {
                return ResourceManager.GetString("if_then_else_Description", resourceCulture);
            }
        }
        
        internal static string INIT_filter_expression_Description {
            get {
                return ResourceManager.GetString("INIT_filter_expression_Description", resourceCulture);
            }
        }
        
        internal static string INIT_initialization_Description {
            get {
                return ResourceManager.GetString("INIT_initialization_Description", resourceCulture);
            }
        }
        
        internal static string init_var_Description {
            get {
                return ResourceManager.GetString("init_var_Description", resourceCulture);
            }
        }
        
        internal static string IsNoData_a__Description {
            get {
                return ResourceManager.GetString("IsNoData_a__Description", resourceCulture);
            }
        }
        
        internal static string IsNullOrEmpty_val__Description {
            get {
                return ResourceManager.GetString("IsNullOrEmpty_val__Description", resourceCulture);
            }
        }
        
        internal static string IsSameDay_date1_date2__Description {
            get {
                return ResourceManager.GetString("IsSameDay_date1_date2__Description", resourceCulture);
            }
        }
        
        internal static string IsSet_a__Description {
            get {
                return ResourceManager.GetString("IsSet_a__Description", resourceCulture);
            }
        }
        
        internal static string IsValueInList_val_params_list__Description {
            get {
                return ResourceManager.GetString("IsValueInList_val_params_list__Description", resourceCulture);
            }
        }
        
        internal static string Length_geometry__Description {
            get {
                return ResourceManager.GetString("Length_geometry__Description", resourceCulture);
            }
        }
        
        internal static string Log_a_newBase__Description {
            get {
                return ResourceManager.GetString("Log_a_newBase__Description", resourceCulture);
            }
        }
        
        internal static string Log10_d__Description {
            get {
                return ResourceManager.GetString("Log10_d__Description", resourceCulture);
            }
        }
        
        internal static string LogE_d__Description {
            get {
                return ResourceManager.GetString("LogE_d__Description", resourceCulture);
            }
        }
        
        internal static string MapToPixelX_x__Description {
            get {
                return ResourceManager.GetString("MapToPixelX_x__Description", resourceCulture);
            }
        }
        
        internal static string MapToPixelY_y__Description {
            get {
                return ResourceManager.GetString("MapToPixelY_y__Description", resourceCulture);
            }
        }
        
        internal static string mapX_Description {
            get {
                return ResourceManager.GetString("mapX_Description", resourceCulture);
            }
        }
        
        internal static string mapY_Description {
            get {
                return ResourceManager.GetString("mapY_Description", resourceCulture);
            }
        }
        
        internal static string Max_a_b__Description {
            get {
                return ResourceManager.GetString("Max_a_b__Description", resourceCulture);
            }
        }
        
        internal static string MaxSet_a_b__Description {
            get {
                return ResourceManager.GetString("MaxSet_a_b__Description", resourceCulture);
            }
        }
        
        internal static string Mean_a_b__Description {
            get {
                return ResourceManager.GetString("Mean_a_b__Description", resourceCulture);
            }
        }
        
        internal static string MeanSet_a_b__Description {
            get {
                return ResourceManager.GetString("MeanSet_a_b__Description", resourceCulture);
            }
        }
        
        internal static string Min_a_b__Description {
            get {
                return ResourceManager.GetString("Min_a_b__Description", resourceCulture);
            }
        }
        
        internal static string MinSet_a_b__Description {
            get {
                return ResourceManager.GetString("MinSet_a_b__Description", resourceCulture);
            }
        }
        
        internal static string Modulo_a_b__Description {
            get {
                return ResourceManager.GetString("Modulo_a_b__Description", resourceCulture);
            }
        }
        
        internal static string multiply_Description {
            get {
                return ResourceManager.GetString("multiply_Description", resourceCulture);
            }
        }
        
        internal static string NoData_Description {
            get {
                return ResourceManager.GetString("NoData_Description", resourceCulture);
            }
        }
        
        internal static string Normal_input_out_nx_out_ny_out_nz__Description {
            get {
                return ResourceManager.GetString("Normal_input_out_nx_out_ny_out_nz__Description", resourceCulture);
            }
        }
        
        internal static string Normal_input_x_y_out_nx_out_ny_out_nz__Description {
            get {
                return ResourceManager.GetString("Normal_input_x_y_out_nx_out_ny_out_nz__Description", resourceCulture);
            }
        }
        
        internal static string not_equals_Description {
            get {
                return ResourceManager.GetString("not_equals_Description", resourceCulture);
            }
        }
        
        internal static string or_Description {
            get {
                return ResourceManager.GetString("or_Description", resourceCulture);
            }
        }
        
        internal static string OuterPerimeter_geometry__Description {
            get {
                return ResourceManager.GetString("OuterPerimeter_geometry__Description", resourceCulture);
            }
        }
        
        internal static string output_expression_Description {
            get {
                return ResourceManager.GetString("output_expression_Description", resourceCulture);
            }
        }
        
        internal static string output_GetFormattedValue_Description {
            get {
                return ResourceManager.GetString("output_GetFormattedValue_Description", resourceCulture);
            }
        }
        
        internal static string output_GetRawValue_Description {
            get {
                return ResourceManager.GetString("output_GetRawValue_Description", resourceCulture);
            }
        }
        
        internal static string PI_Description {
            get {
                return ResourceManager.GetString("PI_Description", resourceCulture);
            }
        }
        
        internal static string PixelToMapX_x__Description {
            get {
                return ResourceManager.GetString("PixelToMapX_x__Description", resourceCulture);
            }
        }
        
        internal static string PixelToMapY_y__Description {
            get {
                return ResourceManager.GetString("PixelToMapY_y__Description", resourceCulture);
            }
        }
        
        internal static string PointCount_geometry__Description {
            get {
                return ResourceManager.GetString("PointCount_geometry__Description", resourceCulture);
            }
        }
        
        internal static string Pow_a_exp__Description {
            get {
                return ResourceManager.GetString("Pow_a_exp__Description", resourceCulture);
            }
        }
        
        internal static string Random___Description {
            get {
                return ResourceManager.GetString("Random___Description", resourceCulture);
            }
        }
        
        internal static string RandomInt_maxValue__Description {
            get {
                return ResourceManager.GetString("RandomInt_maxValue__Description", resourceCulture);
            }
        }
        
        internal static string Replace_str_oldVal_newVal__Description {
            get {
                return ResourceManager.GetString("Replace_str_oldVal_newVal__Description", resourceCulture);
            }
        }
        
        internal static string rgb2hsv_r_g_b_out_h_out_s_out_v__Description {
            get {
                return ResourceManager.GetString("rgb2hsv_r_g_b_out_h_out_s_out_v__Description", resourceCulture);
            }
        }
        
        internal static string Round_a__Description {
            get {
                return ResourceManager.GetString("Round_a__Description", resourceCulture);
            }
        }
        
        internal static string Round_value_digits__Description {
            get {
                return ResourceManager.GetString("Round_value_digits__Description", resourceCulture);
            }
        }
        
        internal static string RoundToEven_a__Description {
            get {
                return ResourceManager.GetString("RoundToEven_a__Description", resourceCulture);
            }
        }
        
        internal static string RoundToEven_value_digits__Description {
            get {
                return ResourceManager.GetString("RoundToEven_value_digits__Description", resourceCulture);
            }
        }
        
        internal static string Sign_value__Description {
            get {
                return ResourceManager.GetString("Sign_value__Description", resourceCulture);
            }
        }
        
        internal static string Sin_a__Description {
            get {
                return ResourceManager.GetString("Sin_a__Description", resourceCulture);
            }
        }
        
        internal static string Sinh_value__Description {
            get {
                return ResourceManager.GetString("Sinh_value__Description", resourceCulture);
            }
        }
        
        internal static string Slope_input__Description {
            get {
                return ResourceManager.GetString("Slope_input__Description", resourceCulture);
            }
        }
        
        internal static string Slope_input_x_y__Description {
            get {
                return ResourceManager.GetString("Slope_input_x_y__Description", resourceCulture);
            }
        }
        
        internal static string smaller_Description {
            get {
                return ResourceManager.GetString("smaller_Description", resourceCulture);
            }
        }
        
        internal static string smaller_or_equal_Description {
            get {
                return ResourceManager.GetString("smaller_or_equal_Description", resourceCulture);
            }
        }
        
        internal static string Sqrt_d__Description {
            get {
                return ResourceManager.GetString("Sqrt_d__Description", resourceCulture);
            }
        }
        
        internal static string StartPoint_geometry__Description {
            get {
                return ResourceManager.GetString("StartPoint_geometry__Description", resourceCulture);
            }
        }
        
        internal static string StartsWith_str_searchStr__Description {
            get {
                return ResourceManager.GetString("StartsWith_str_searchStr__Description", resourceCulture);
            }
        }
        
        internal static string StringInterpolation_Description {
            get {
                return ResourceManager.GetString("StringInterpolation_Description", resourceCulture);
            }
        }
        
        internal static string StringLength_str__Description {
            get {
                return ResourceManager.GetString("StringLength_str__Description", resourceCulture);
            }
        }
        
        internal static string substract_Description {
            get {
                return ResourceManager.GetString("substract_Description", resourceCulture);
            }
        }
        
        internal static string SubString_str_start__Description {
            get {
                return ResourceManager.GetString("SubString_str_start__Description", resourceCulture);
            }
        }
        
        internal static string SubString_str_start_length__Description {
            get {
                return ResourceManager.GetString("SubString_str_start_length__Description", resourceCulture);
            }
        }
        
        internal static string Sum_a_b__Description {
            get {
                return ResourceManager.GetString("Sum_a_b__Description", resourceCulture);
            }
        }
        
        internal static string SumSet_a_b__Description {
            get {
                return ResourceManager.GetString("SumSet_a_b__Description", resourceCulture);
            }
        }
        
        internal static string Tan_a__Description {
            get {
                return ResourceManager.GetString("Tan_a__Description", resourceCulture);
            }
        }
        
        internal static string Tanh_value__Description {
            get {
                return ResourceManager.GetString("Tanh_value__Description", resourceCulture);
            }
        }
        
        internal static string while_loop_Description {
            get {
                return ResourceManager.GetString("while_loop_Description", resourceCulture);
            }
        }
        
        internal static string Width_Description {
            get {
                return ResourceManager.GetString("Width_Description", resourceCulture);
            }
        }
        
        internal static string WindowHasData_input_size__Description {
            get {
                return ResourceManager.GetString("WindowHasData_input_size__Description", resourceCulture);
            }
        }
        
        internal static string WindowHasDataAt_input_size_x_y__Description {
            get {
                return ResourceManager.GetString("WindowHasDataAt_input_size_x_y__Description", resourceCulture);
            }
        }
        
        internal static string WindowHasNoData_input_size__Description {
            get {
                return ResourceManager.GetString("WindowHasNoData_input_size__Description", resourceCulture);
            }
        }
        
        internal static string WindowHasNoDataAt_input_size_x_y__Description {
            get {
                return ResourceManager.GetString("WindowHasNoDataAt_input_size_x_y__Description", resourceCulture);
            }
        }
        
        internal static string WindowMax_input_size__Description {
            get {
                return ResourceManager.GetString("WindowMax_input_size__Description", resourceCulture);
            }
        }
        
        internal static string WindowMean_input_size__Description {
            get {
                return ResourceManager.GetString("WindowMean_input_size__Description", resourceCulture);
            }
        }
        
        internal static string WindowMeanStd_input_size_out_mean_out_std__Description {
            get {
                return ResourceManager.GetString("WindowMeanStd_input_size_out_mean_out_std__Description", resourceCulture);
            }
        }
        
        internal static string WindowMeanStdAt_input_size_x_y_out_mean_out_std__Description {
            get {
                return ResourceManager.GetString("WindowMeanStdAt_input_size_x_y_out_mean_out_std__Description", resourceCulture);
            }
        }
        
        internal static string WindowMedian_input_size__Description {
            get {
                return ResourceManager.GetString("WindowMedian_input_size__Description", resourceCulture);
            }
        }
        
        internal static string WindowMedianAt_input_size_x_y__Description {
            get {
                return ResourceManager.GetString("WindowMedianAt_input_size_x_y__Description", resourceCulture);
            }
        }
        
        internal static string WindowMin_input_size__Description {
            get {
                return ResourceManager.GetString("WindowMin_input_size__Description", resourceCulture);
            }
        }
        
        internal static string WindowMinMax_input_size_out_min_out_max__Description {
            get {
                return ResourceManager.GetString("WindowMinMax_input_size_out_min_out_max__Description", resourceCulture);
            }
        }
        
        internal static string WindowMinMaxAt_input_size_x_y_out_min_out_max__Description {
            get {
                return ResourceManager.GetString("WindowMinMaxAt_input_size_x_y_out_min_out_max__Description", resourceCulture);
            }
        }
        
        internal static string x_Description {
            get {
                return ResourceManager.GetString("x_Description", resourceCulture);
            }
        }
        
        internal static string y_Description {
            get {
                return ResourceManager.GetString("y_Description", resourceCulture);
            }
        }
    }
}
