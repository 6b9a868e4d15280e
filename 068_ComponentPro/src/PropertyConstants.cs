/// <summary>
/// Holds compile-time platform, product and version text plus three integer values; because they
/// are const, each referencing assembly gets its own copy of these values when it is compiled.
/// </summary>
internal sealed class PropertyConstants {
	public const int TraceRouteXamarinAndroidCoreStubRegistration = 2020;
	public const int TraceRouteXamarinAndroidCoreStubConstruction = 3;
	public const int TraceRouteXamarinAndroidCoreRegistry = 19;
	public const string TraceRouteXamarinAndroidPropertyPlatform = "Xamarin.Android";
	public const string TraceRouteXamarinAndroidPropertyVersion = "7.2.40.234";
	public const string TraceRouteXamarinAndroidPropertyProduct = "TraceRoute";
}
