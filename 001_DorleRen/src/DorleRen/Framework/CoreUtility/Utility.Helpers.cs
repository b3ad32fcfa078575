/*
 * Gathers thin static wrappers around framework calls that take and return object: serialization,
 * text decoding, web responses, network interfaces, time, formatting, monitor release and
 * trigonometry. It also holds two private nested classes that do real work. GeoMathProvider
 * converts points between Wgs, Gcj and Bd coordinates; WgsToGcj adds a polynomial-and-sine offset
 * scaled by the ellipsoid's curvature radii, GcjToWgs subtracts that offset once, the Bd
 * conversions shift and rotate the point in polar form, and the two-step Wgs/Bd paths pass through
 * Gcj. ImageDrawHelper crops a rectangle out of an image file: callers set its public fields, then
 * call CropImage, which clamps the rectangle to the image and writes a JPEG to the target path.
 */
using System;

namespace DorleRen.Framework.CoreUtility
{
	public sealed partial class Utility : IUtility
	{
		#region Helpers

		/// <summary>
		/// Both arguments are cast, so passing anything other than an XmlObjectSerializer and a
		/// Stream throws InvalidCastException before anything is written.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SerializeToStream(object serializer, object stream, object graph)
		{
			((System.Runtime.Serialization.XmlObjectSerializer)serializer).WriteObject((System.IO.Stream)stream, graph);
		}

		/// <summary>
		/// Decodes the whole byte array with the given Encoding and hands the resulting string back
		/// as object.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetStringFromBytes(object encoding, object bytes)
		{
			return ((System.Text.Encoding)encoding).GetString((byte[])bytes);
		}

		/// <summary>
		/// Blocks until WebRequest.GetResponse returns; network and HTTP failures surface from that
		/// call as WebException, not as a null result.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetWebResponse(object request)
		{
			return ((System.Net.WebRequest)request).GetResponse();
		}

		/// <summary>
		/// Takes a response obtained through GetWebResponse and returns its body stream as object.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetResponseStream(object response)
		{
			return ((System.Net.WebResponse)response).GetResponseStream();
		}

		/// <summary>
		/// Consumes every remaining character, so the reader is at its end afterwards and a second
		/// call returns an empty string.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadToEnd(object reader)
		{
			return ((System.IO.TextReader)reader).ReadToEnd();
		}

		/// <summary>
		/// A null value gives true, but any non-string object throws InvalidCastException instead
		/// of returning false.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool IsNullOrEmptyString(object value)
		{
			return string.IsNullOrEmpty((string)value);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetSiteName(object host)
		{
			return ((System.Web.Hosting.IApplicationHost)host).GetSiteName();
		}

		/// <summary>
		/// Returns the NetworkInterface array as object; its elements are what GetPhysicalAddress,
		/// GetInterfaceType and GetInterfaceName below expect.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNetworkInterfaces()
		{
			return System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetPhysicalAddress(object networkInterface)
		{
			return ((System.Net.NetworkInformation.NetworkInterface)networkInterface).GetPhysicalAddress();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Net.NetworkInformation.NetworkInterfaceType GetInterfaceType(object networkInterface)
		{
			return ((System.Net.NetworkInformation.NetworkInterface)networkInterface).NetworkInterfaceType;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetInterfaceName(object networkInterface)
		{
			return ((System.Net.NetworkInformation.NetworkInterface)networkInterface).Name;
		}

		/// <summary>
		/// Local time from DateTime.Now, not UTC, so values shift with the machine's time zone.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static DateTime GetCurrentTime()
		{
			return DateTime.Now;
		}

		/// <summary>
		/// args must be an object[]; a format item beyond its length throws FormatException, e.g.
		/// "{1}" with a single argument.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object FormatString(object format, object args)
		{
			return string.Format((string)format, (object[])args);
		}

		/// <summary>
		/// Monitor.Exit throws SynchronizationLockException when the calling thread does not hold
		/// the lock, so call this only after a matching Monitor.Enter on the same object.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ReleaseMonitor(object lockObject)
		{
			System.Threading.Monitor.Exit(lockObject);
		}

		#endregion

		#region Coordinate conversion

		/// <summary>
		/// Each coordinate wrapper takes latitude first and returns the provider's double[] of
		/// {latitude, longitude} boxed as object, so callers cast back to double[] before indexing.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object BdToGcj(double latitude, double longitude)
		{
			return Utility.GeoMathProvider.BdToGcj(latitude, longitude);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object BdToWgs(double latitude, double longitude)
		{
			return Utility.GeoMathProvider.BdToWgs(latitude, longitude);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GcjToWgs(double latitude, double longitude)
		{
			return Utility.GeoMathProvider.GcjToWgs(latitude, longitude);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object WgsToBd(double latitude, double longitude)
		{
			return Utility.GeoMathProvider.WgsToBd(latitude, longitude);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object WgsToGcj(double latitude, double longitude)
		{
			return Utility.GeoMathProvider.WgsToGcj(latitude, longitude);
		}

		#endregion

		#region MathHandler

		/// <summary>
		/// These wrappers take angles in radians, as System.Math does.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static double Sine(double value)
		{
			return System.Math.Sin(value);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static double Power(double value, double exponent)
		{
			return System.Math.Pow(value, exponent);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static double Cosine(double value)
		{
			return System.Math.Cos(value);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static double ArcSine(double value)
		{
			return System.Math.Asin(value);
		}

		/// <summary>
		/// Math.Round defaults to rounding halves to the even neighbour: 2.5 gives 2 and 3.5 gives
		/// 4.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static double RoundValue(double value)
		{
			return System.Math.Round(value);
		}

		/// <summary>
		/// Only calls Bootstrap.StartupHook.Touch; no state in this class is reset here.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ResetStaticState()
		{
			Bootstrap.StartupHook.Touch();
		}

		#endregion

		#region Algorithm ports

		/// <summary>
		/// Every conversion is static and every result is a new two-element array of {latitude,
		/// longitude}.
		/// </summary>
		private class GeoMathProvider
		{
			/// <summary>
			/// Assigned in the static constructor, which runs before any static member is used, so
			/// the formulas never see these at zero.
			/// </summary>
			private static double Pi;

			/// <summary>
			/// Set to Pi * 3000 / 180 (52.3598...); only the Bd conversions use it, to scale the
			/// sine and cosine corrections.
			/// </summary>
			private static double XPi;

			/// <summary>
			/// With EccentricitySquared, it defines the ellipsoid whose curvature radii turn the
			/// raw offsets into degrees.
			/// </summary>
			private static double SemiMajorAxis;

			private static double EccentricitySquared;

			/// <summary>
			/// x is longitude minus 105 and y is latitude minus 35; at x = y = 0 every sine term
			/// and the square root vanish, leaving -100.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private static double TransformLatitude(double x, double y)
			{
				return -100d + 2d * x + 3d * y + 0.2 * y * y + 0.1 * x * y + 0.2 * SquareRootOf(AbsoluteValue(x)) + (20d * System.Math.Sin(6d * x * Pi) + 20d * SineOf(2d * x * Pi)) * 2d / 3d + (20d * System.Math.Sin(y * Pi) + 40d * SineOf(y / 3d * Pi)) * 2d / 3d + (160d * SineOf(y / 12d * Pi) + 320d * SineOf(y * Pi / 30d)) * 2d / 3d;
			}

			/// <summary>
			/// Same shape as TransformLatitude with other coefficients; at x = y = 0 it reduces to
			/// 300.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private static double TransformLongitude(double x, double y)
			{
				return 300d + x + 2d * y + 0.1 * x * x + 0.1 * x * y + 0.1 * System.Math.Sqrt(System.Math.Abs(x)) + (20d * SineOf(6d * x * Pi) + 20d * System.Math.Sin(2d * x * Pi)) * 2d / 3d + (20d * SineOf(x * Pi) + 40d * SineOf(x / 3d * Pi)) * 2d / 3d + (150d * SineOf(x / 12d * Pi) + 300d * SineOf(x / 30d * Pi)) * 2d / 3d;
			}

			/// <summary>
			/// Computes the same shift as WgsToGcj, through the CalculateLatitudeOffset and
			/// CalculateLongitudeOffset wrappers; GcjToWgs is its only caller here.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private static double[] ApplyOffset(double latitude, double longitude)
			{
				double dLat;
				double dLon;
				double radLat;
				double magic;
				double sqrtMagic;
				double mgLat;
				double mgLon;

				// Points outside the box are returned unchanged, so every later step applies only
				// inside it.
				if (IsOutsideChina(latitude, longitude))
				{
					return new double[] { latitude, longitude };
				}
				dLat = CalculateLatitudeOffset(longitude - 105d, latitude - 35d);

				dLon = CalculateLongitudeOffset(longitude - 105d, latitude - 35d);

				// The latitude is converted to radians because the sine and cosine below work in
				// radians.
				radLat = latitude / 180d * Pi;

				magic = SineOf(radLat);

				// magic becomes 1 - e² sin²φ, the shared term of both curvature radii.
				magic = 1d - EccentricitySquared * magic * magic;

				sqrtMagic = SquareRootOf(magic);

				// The divisor is Pi times the meridian radius a(1 - e²)/(1 - e² sin²φ)^1.5, which
				// converts the raw latitude shift into degrees.
				dLat = dLat * 180d / (SemiMajorAxis * (1d - EccentricitySquared) / (magic * sqrtMagic) * Pi);

				// The prime-vertical radius a/sqrt(1 - e² sin²φ) times cos φ is the radius of the
				// parallel, which converts the raw longitude shift into degrees.
				dLon = dLon * 180d / (SemiMajorAxis / sqrtMagic * System.Math.Cos(radLat) * Pi);

				mgLat = latitude + dLat;

				mgLon = longitude + dLon;

				return new double[] { mgLat, mgLon };
			}

			/// <summary>
			/// The box spans longitude 72.004 to 137.8347 and latitude 0.8293 to 55.8271; for
			/// example, latitude 40 and longitude 140 return true because 140 &gt; 137.8347.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private static bool CheckOutOfBounds(double latitude, double longitude)
			{
				return longitude < 72.004 || longitude > 137.8347 || latitude < 0.8293 || latitude > 55.8271;
			}

			/// <summary>
			/// Adds the offset to a point inside the box; points outside it come back unchanged.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public static double[] WgsToGcj(double latitude, double longitude)
			{
				double dLat;
				double dLon;
				double radLat;
				double magic;
				double sqrtMagic;
				double mgLat;
				double mgLon;

				if (IsOutsideChina(latitude, longitude))
				{
					return new double[] { latitude, longitude };
				}
				// Longitude goes in as x and latitude as y, both shifted to the 105/35 origin, for
				// both transforms.
				dLat = TransformLatitude(longitude - 105d, latitude - 35d);

				dLon = TransformLongitude(longitude - 105d, latitude - 35d);

				radLat = latitude / 180d * Pi;

				magic = SineOf(radLat);

				magic = 1d - EccentricitySquared * magic * magic;

				sqrtMagic = SquareRootOf(magic);

				dLat = dLat * 180d / (SemiMajorAxis * (1d - EccentricitySquared) / (magic * sqrtMagic) * Pi);

				dLon = dLon * 180d / (SemiMajorAxis / sqrtMagic * CosineOf(radLat) * Pi);

				mgLat = latitude + dLat;

				mgLon = longitude + dLon;

				return new double[] { mgLat, mgLon };
			}

			/// <summary>
			/// Evaluates the offset at the Gcj point itself and reflects it, giving 2·gcj −
			/// offset(gcj); the result is approximate wherever the offset changes between the two
			/// points, and outside the box it equals the input (2·40 − 40 = 40).
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public static double[] GcjToWgs(double latitude, double longitude)
			{
				double[] offsetPoint;
				double resultLongitude;
				double resultLatitude;
				offsetPoint = ApplyOffset(latitude, longitude);
				resultLatitude = latitude * 2d - offsetPoint[0];
				resultLongitude = longitude * 2d - offsetPoint[1];
				return new double[] { resultLatitude, resultLongitude };
			}

			/// <summary>
			/// No bounds check here: the point is treated as polar coordinates, its radius and
			/// angle are nudged, and then it is shifted by 0.0065 in longitude and 0.006 in
			/// latitude.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public static double[] GcjToBd(double latitude, double longitude)
			{
				double x;
				double y;
				double bdLongitude;
				double bdLatitude;

				y = latitude;

				x = longitude;

				// The radius grows by 2e-05·sin(lat·XPi), and the angle below grows by
				// 3e-06·cos(lon·XPi).
				double z = SquareRootOf(x * x + y * y) + 2e-05 * SineOf(y * XPi);

				double theta = Atan2Of(y, x) + 3e-06 * CosineOf(x * XPi);

				bdLongitude = z * CosineOf(theta) + 0.0065;

				bdLatitude = z * SineOf(theta) + 0.006;

				return new double[] { bdLatitude, bdLongitude };
			}

			/// <summary>
			/// Undoes GcjToBd step by step in reverse order: it removes the shift first, then
			/// subtracts the radius and angle corrections.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public static double[] BdToGcj(double latitude, double longitude)
			{
				double x;
				double y;
				double gcjLongitude;
				double gcjLatitude;

				// With Bd input longitude 116.4065 and latitude 39.906, x and y become 116.4 and
				// 39.9 before the polar step.
				x = longitude - 0.0065;

				y = latitude - 0.006;

				double z = System.Math.Sqrt(x * x + y * y) - 2e-05 * SineOf(y * XPi);

				double theta = System.Math.Atan2(y, x) - 3e-06 * CosineOf(x * XPi);

				gcjLongitude = z * System.Math.Cos(theta);

				gcjLatitude = z * SineOf(theta);

				return new double[] { gcjLatitude, gcjLongitude };
			}

			/// <summary>
			/// Only the Gcj step checks the box, so a point outside it still receives the Bd shift
			/// and rotation.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public static double[] WgsToBd(double latitude, double longitude)
			{
				double[] gcjPoint = (double[])WgsToGcjBoxed(latitude, longitude);
				return GcjToBd(gcjPoint[0], gcjPoint[1]);
			}

			/// <summary>
			/// Runs the two steps in reverse order: Bd to Gcj, then the approximate Gcj to Wgs.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public static double[] BdToWgs(double latitude, double longitude)
			{
				double[] gcjPoint = BdToGcj(latitude, longitude);
				return GcjToWgs(gcjPoint[0], gcjPoint[1]);
			}

			/// <summary>
			/// Constructing an instance only calls Initialize, and every conversion is static, so
			/// no instance is needed.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public GeoMathProvider()
			{
				Initialize();
			}

			/// <summary>
			/// The constants are assigned after Bootstrap.StartupHook.Touch returns, and before any
			/// conversion runs.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			static GeoMathProvider()
			{
				Bootstrap.StartupHook.Touch();

				Pi = 3.141592653589793;

				XPi = 52.35987755982988;

				SemiMajorAxis = 6.378245E+06;

				EccentricitySquared = 0.006693421622965943;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static double AbsoluteValue(double value)
			{
				return System.Math.Abs(value);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static double SquareRootOf(double value)
			{
				return System.Math.Sqrt(value);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static double SineOf(double value)
			{
				return System.Math.Sin(value);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static bool IsOutsideChina(double latitude, double longitude)
			{
				return CheckOutOfBounds(latitude, longitude);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static double CalculateLatitudeOffset(double x, double y)
			{
				return TransformLatitude(x, y);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static double CalculateLongitudeOffset(double x, double y)
			{
				return TransformLongitude(x, y);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static double CosineOf(double value)
			{
				return System.Math.Cos(value);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static double Atan2Of(double y, double x)
			{
				return System.Math.Atan2(y, x);
			}

			/// <summary>
			/// Returns the array boxed as object; WgsToBd casts it back to double[].
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object WgsToGcjBoxed(double latitude, double longitude)
			{
				return WgsToGcj(latitude, longitude);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void Initialize()
			{
				Bootstrap.StartupHook.Touch();
			}
		}

		#endregion

		#region [ImageCroping]
		private sealed partial class ImageDrawHelper
		{
			/// <summary>
			/// Callers set the public fields below before calling CropImage; SourceFile is the
			/// image read and TargetFile the JPEG written.
			/// </summary>
			public string SourceFile;

			/// <summary>
			/// The top-left corner of the cut, in pixels of the source image.
			/// </summary>
			public int CutStartPointX;

			public int CutStartPointY;

			/// <summary>
			/// CropImage may reduce CutWidth and CutHeight to fit the image, and the reduced values
			/// stay on the instance afterwards.
			/// </summary>
			public int CutWidth;

			public int CutHeight;

			public string TargetFile;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public ImageDrawHelper()
			{
				InitializeStatics();
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal void CropImage()
			{
				// Called with looked-up resource strings before any image work starts.
				System.Base.ApplicationContext.PlatformCulture((string)LookupString(16254), (string)LookupString(16236), System.Base.ApplicationContext.TypeId.Method, (string)LookupString(20582));
				System.Base.ApplicationContext.HashObjectMap(3);
				try
				{
					System.Drawing.Image image = (System.Drawing.Image)LoadImageFromFile(SourceFile);

					// A start point on or past the right or bottom edge ends the call after
					// disposing the image; nothing is written and an existing target file is left
					// untouched.
					if (CutStartPointX >= GetImageWidth(image))
					{
						DisposeImage(image);
						return;
					}
					else
					{
						if (CutStartPointY >= GetImageHeight(image))
						{
							DisposeImage(image);
							return;
						}
					}

					// Clamps the width to the image: on a 100-pixel-wide image, a start of 90 with
					// width 30 gives 120 > 100, so CutWidth becomes 10.
					if (CutStartPointX + CutWidth > GetImageWidth(image))
					{
						CutWidth = image.Width - CutStartPointX;
					}

					if (CutStartPointY + CutHeight > GetImageHeight(image))
					{
						CutHeight = image.Height - CutStartPointY;
					}

					// The bitmap takes the clamped size, so the output is never larger than the
					// part of the source that is really there.
					System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(CutWidth, CutHeight);

					System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap);

					ClearGraphics(graphics, TransparentColor());

					// The source rectangle at the start point is copied 1:1 into a destination
					// rectangle at the origin, both in pixels.
					DrawImageRect(graphics, image, new System.Drawing.Rectangle(0, 0, CutWidth, CutHeight), new System.Drawing.Rectangle(CutStartPointX, CutStartPointY, CutWidth, CutHeight), System.Drawing.GraphicsUnit.Pixel);

					DisposeGraphics(graphics);

					// Disposing the source first releases the file that Image.FromFile keeps open,
					// which matters when TargetFile names the same file.
					DisposeImage(image);
					// An existing target is deleted before saving, so the new crop replaces it.
					if (FileExists(TargetFile))
					{
						System.IO.File.Delete(TargetFile);
					}

					// Always saved as JPEG, whatever extension TargetFile has.
					bitmap.Save(TargetFile, System.Drawing.Imaging.ImageFormat.Jpeg);

					DisposeImage(bitmap);
				}
				catch (Exception ex)
				{
					// Every exception is caught and passed to PrintError with the numeric
					// ImageCropFailed code as a string; nothing is rethrown, so the caller sees a
					// normal return.
					new DorleRen.Framework.ErrorManage.Error().PrintError(ToInt32(ErrorCodes.ImageErrorCode.ImageCropFailed).ToString(), ex);
				}

			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void InitializeStatics()
			{
				Bootstrap.StartupHook.Touch();
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static bool AlwaysTrue()
			{
				return true;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static bool AlwaysFalse()
			{
				return false;
			}

			/// <summary>
			/// Returns the ResourceStrings entry for the given id as object; CropImage casts each
			/// one to string.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object LookupString(int id)
			{
				return Resources.ResourceStrings.qx67IuhTRW(id);
			}

			/// <summary>
			/// Image.FromFile throws for a missing file or unreadable image data; inside CropImage
			/// this lands in its catch block.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object LoadImageFromFile(object path)
			{
				return System.Drawing.Image.FromFile((string)path);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static int GetImageWidth(object image)
			{
				return ((System.Drawing.Image)image).Width;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static int GetImageHeight(object image)
			{
				return ((System.Drawing.Image)image).Height;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static System.Drawing.Color TransparentColor()
			{
				return System.Drawing.Color.Transparent;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void ClearGraphics(object graphics, System.Drawing.Color color)
			{
				((System.Drawing.Graphics)graphics).Clear(color);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void DrawImageRect(object graphics, object image, System.Drawing.Rectangle destination, System.Drawing.Rectangle source, System.Drawing.GraphicsUnit unit)
			{
				((System.Drawing.Graphics)graphics).DrawImage((System.Drawing.Image)image, destination, source, unit);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void DisposeGraphics(object graphics)
			{
				((System.Drawing.Graphics)graphics).Dispose();
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void DisposeImage(object image)
			{
				((System.Drawing.Image)image).Dispose();
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static bool FileExists(object path)
			{
				return System.IO.File.Exists((string)path);
			}

			/// <summary>
			/// Convert.ToInt32 on an enum value gives its underlying number, which CropImage turns
			/// into the error code string.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static int ToInt32(object value)
			{
				return Convert.ToInt32(value);
			}
		}
		#endregion
	}
}
