/*
 * Abstract test base whose static constructor shares one PowerAreaProvider, typed ITestPowerArea,
 * with subclasses.
 */
using System.Security.Cryptography;

using Newtonsoft.Json;

namespace DorleRen.Structure.Model
{
	public abstract class TestModel
	{
		protected static Framework.ITestPowerArea IPA;

		static TestModel()
		{
			IPA = new PowerAreas.PowerAreaProvider();
		}

		protected TestModel() { }
	}
}
