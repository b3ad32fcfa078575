/// <summary>
/// The product's error numbers, as their callers name them.
/// </summary>
internal static class ErrorCodes
{
	internal enum ExceptionErrorNumber
	{
		AppErrorUnchangingErrorLog = 55500
	}

	internal enum ErrorCode
	{
		DatabaseConfigError = 55600,
		ServiceConfigError = 55601
	}

	internal enum TracingDemoID
	{
		DemoC = 55563,
		DemoE = 55565,
		DemoF = 55566,
		DemoG = 55567
	}

	internal enum enRunTime
	{
		ServiceManage_MachineGroupManage_getService_v2_Error_01 = 55610
	}

	internal enum ImageErrorCode
	{
		ImageCropFailed = 55558
	}
}

internal enum ErrorNumber
{
	LoadBalanceConfig = 55602
}

/// <summary>
/// Callers pass these as decimal text, so GDIPlusError reaches the log as "55554", and changing a
/// value changes the logged numbers.
/// </summary>
internal enum ExceptionStatusText
{
	GDIPlusError = 55554,
	GDIPlusTextMeasureError = 55555,
	GDIPlusTextDrawError = 55559
}
