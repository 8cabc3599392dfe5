namespace DalreNix.Plugins.MorphAn.Domain.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DalreNix.Plugins.MorphAn.Domain.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File {0} appears to be empty.
        /// </summary>
        internal static string TransectCsvReader_Error_EmptyFile {
            get {
                return ResourceManager.GetString("TransectCsvReader_Error_EmptyFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Line {0}: Additional information found on this line: {1}.
        /// </summary>
        internal static string TransectCsvReader_Warning_AdditionalInformation {
            get {
                return ResourceManager.GetString("TransectCsvReader_Warning_AdditionalInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Line {0}: Could not read coordinates from this line ({1}), Format was not recognized. Please enter valid numbers seperated by a semi-colon.
        /// </summary>
        internal static string TransectCsvReader_Warning_CouldNotReadLine {
            get {
                return ResourceManager.GetString("TransectCsvReader_Warning_CouldNotReadLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Line {0}: Coordinate with the same cross-shore position ({1}) already defined. Skipping this line: {2}.
        /// </summary>
        internal static string TransectCsvReader_Warning_DuplicateCoordinate {
            get {
                return ResourceManager.GetString("TransectCsvReader_Warning_DuplicateCoordinate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Extended groin.
        /// </summary>
        internal static string TransectTypeConverter_MeasurementTypeString_Extended_Groin {
            get {
                return ResourceManager.GetString("TransectTypeConverter_MeasurementTypeString_Extended_Groin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Height measurement.
        /// </summary>
        internal static string TransectTypeConverter_MeasurementTypeString_Height_Measurement {
            get {
                return ResourceManager.GetString("TransectTypeConverter_MeasurementTypeString_Height_Measurement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Help groin.
        /// </summary>
        internal static string TransectTypeConverter_MeasurementTypeString_Help_Groin {
            get {
                return ResourceManager.GetString("TransectTypeConverter_MeasurementTypeString_Help_Groin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Interpolated values.
        /// </summary>
        internal static string TransectTypeConverter_MeasurementTypeString_Interpolated_values {
            get {
                return ResourceManager.GetString("TransectTypeConverter_MeasurementTypeString_Interpolated_values", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Jarkus measurement.
        /// </summary>
        internal static string TransectTypeConverter_MeasurementTypeString_Jarkus_Measurement {
            get {
                return ResourceManager.GetString("TransectTypeConverter_MeasurementTypeString_Jarkus_Measurement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Loding.
        /// </summary>
        internal static string TransectTypeConverter_MeasurementTypeString_Loding {
            get {
                return ResourceManager.GetString("TransectTypeConverter_MeasurementTypeString_Loding", resourceCulture);
            }
        }
    }
}
