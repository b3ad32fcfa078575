using System;
using System.ServiceModel;
using LANVONEX.Interface;
using LANVONEX.Service;
using Xunit;

namespace DorleRen.Tests
{
	public class LanvonexTests
	{
		[Fact]
		public void AccessRightOverWcfSplitsBetween27And28()
		{
			// In its own domain: Mono's ServiceHost leaves a completed ambient transaction on the
			// thread that opens it, which database providers then refuse.
			string answers = TestDomain.Run(() =>
			{
				var address = new Uri("http://127.0.0.1:" + TestDomain.FreePort() + "/");
				var host = new ServiceHost(typeof(MyBaseService), address);
				host.AddServiceEndpoint(typeof(IBase), new BasicHttpBinding(), "");
				host.Open();
				var factory = new ChannelFactory<IBase>(new BasicHttpBinding(), new EndpointAddress(address));
				try
				{
					IBase channel = factory.CreateChannel();
					Person p27 = channel.AccessRight(27), p28 = channel.AccessRight(28);
					return p27.name + "|" + p27.age + "|" + p27.right + " " + p28.name + "|" + p28.age + "|" + p28.right;
				}
				finally
				{
					factory.Abort();
					host.Close();
				}
			});
			Assert.Equal("学生/员工|27|0 管理员|28|1", answers);
		}
	}
}
