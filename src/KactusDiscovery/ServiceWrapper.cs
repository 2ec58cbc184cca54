using System.ServiceModel;

namespace KactusDiscovery
{
	/// <summary>
	/// Opens a WCF session channel of contract T to the application server at host valueA and
	/// port valueB, on net.tcp://{valueA}:{valueB}/{name of T}.
	/// </summary>
	public class ServiceWrapper<T>
	{
		public T Channel { get; }

		public ServiceWrapper(string valueA, string valueB)
		{
			var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress($"net.tcp://{valueA}:{valueB}/{typeof(T).Name}"));
			Channel = factory.CreateChannel();
		}
	}
}
