/*
 * Calls a web API by posting a parameter dictionary as JSON and deserializing the reply into T.
 * The endpoint path and the signed header both take the name of the subclass method that called
 * InvokeWebApi, read from the stack. CreateHeader pairs a time serial with ServiceName plus that
 * method name, and adds an uppercase MD5 of serial, literal and the configured key. Subclasses set
 * BasicUrl and ServiceName first and may override GetKey.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

using Newtonsoft.Json;

namespace DorleRen.Structure.Model
{
	public abstract class TestLayer : TestModel
	{
		/// <summary> 調用 API 端連接位置 </summary>
		protected string BasicUrl { get; set; }
		/// <summary> 調用 API 端服務名稱 </summary>
		protected string ServiceName { get; set; }

		// -------------------------------------------------------------
		/// <summary> 簽名密鑰：設定 TestLayerKey </summary>
		protected virtual string GetKey()
		{
			return System.Configuration.ConfigurationManager.AppSettings["TestLayerKey"];
		}

		// -------------------------------------------------------------
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected T InvokeWebApi<T>(Dictionary<string, object> ParamData)
		{
			System.Base.ApplicationContext.PlatformCulture("臥槽測試程序", "方法呼叫完成。"
				, System.Base.ApplicationContext.TypeId.Method, "臥槽 API 調用方法");

			Dictionary<string, string> Header = CreateHeader();

			// Frame 1 is the method that called InvokeWebApi, so a subclass method Foo posts to
			// BasicUrl + "Foo"; NoInlining keeps that frame in place.
			string MethodName = new StackTrace(true).GetFrame(1).GetMethod().Name;
			string UrlPath = BasicUrl + MethodName;
			string JsonParam = JsonConvert.SerializeObject(ParamData);

			var Result = IPA.GetIUtility().HttpPost(UrlPath, JsonParam, Header, "application/json");

			return JsonConvert.DeserializeObject<T>(Result);
		}

		// -------------------------------------------------------------
		private string NomalizeTimeSerial()
		{
			// The 14 timestamp digits run to hundredths of a second; with a random number from 100
			// to 998 appended, the serial is 17 characters.
			string now = DateTime.Now.ToString("yyMMddHHmmssff");
			string rdn = new Random().Next(100, 999).ToString();
			return now + rdn;
		}

		// -------------------------------------------------------------
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string AssemblyLiteralString()
		{
			// Frame 3 skips this method, CreateHeader and InvokeWebApi, reaching the same caller
			// as the URL path, which is why all three are NoInlining.
			string Method = new StackTrace(true).GetFrame(3).GetMethod().Name;
			return ServiceName + Method;
		}

		// -------------------------------------------------------------
		private string Md5(string Now, string Literal)
		{
			string Key = GetKey();
			return Md5(Now + Literal + Key, 32);
		}

		/// <summary>
		/// 32位大寫：MD5(原始密碼+原始字符)、 16位大寫：MD5(原始密碼+原始字符)(中間8位)
		/// </summary>
		private static string Md5(string password, int bit)
		{
			string resultPassword = string.Empty;
			byte[] btResult;
			switch (bit)
			{
				case 32:
				default:
					resultPassword = string.Empty;
					btResult = new MD5CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes(password));
					resultPassword = BitConverter.ToString(btResult);
					break;
				case 16:
					resultPassword = string.Empty;
					btResult = new MD5CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes(password));
					// Takes bytes 4 through 11, giving 16 hex digits; every bit value other than
					// 16 falls to the full 32-digit case.
					resultPassword = BitConverter.ToString(btResult, 4, 8);
					break;
			}
			resultPassword = resultPassword.ToUpper();
			resultPassword = resultPassword.Replace("-", "");

			return resultPassword;
		}

		// -------------------------------------------------------------
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Dictionary<string, string> CreateHeader()
		{
			string Now = NomalizeTimeSerial();
			string ServiceLiteral = AssemblyLiteralString();
			string MD5 = Md5(Now, ServiceLiteral);

			Dictionary<string, string> ret = new Dictionary<string, string>();
			ret.Add("TimeSerial", Now);
			ret.Add("HttpHeadDataName", ServiceLiteral);
			ret.Add("HttpHeadDataValue", MD5);

			return ret;
		}
	}
}
