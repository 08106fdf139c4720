using System.ServiceModel;

namespace KactusDiscovery {
	/// Crea el canal WCF hacia el servidor de aplicaciones Kactus.
	public class ServiceWrapper<T> {
		private T channel;

		public ServiceWrapper(string servidor, string puerto) {
			ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport),
				new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/KNmReemdWCF"));
			channel = factory.CreateChannel();
		}

		public T Channel {
			get { return channel; }
		}
	}
}
