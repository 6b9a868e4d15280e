internal sealed class DefaultAssemblyInfo
    {
        public const string TARGET_FRAMEWORK = ".NET 4.0 -> 4.7.x";
        public const string TRIAL = "(Trial)";
        public const string VERSION = "7.0.40.226";
        public const string PRODUCT_NAME = "Zip";
    }
