// Stands in for the cloud save library (namespace Cloud): DataBehaviour, the data a game hands to the cloud
// (its length, filling a buffer, merging what comes back, telling when it changes), and DataVersion.
using UnityEngine;

namespace Cloud
{
	public class DataVersion
	{
		public string version;

		public DataVersion(string version)
		{
			this.version = version;
		}
	}

	public abstract class DataBehaviour : MonoBehaviour
	{
		public abstract int length();
		public abstract void fill(byte[] data, int start);
		public abstract void sync(byte[] data, int start, int size, DataVersion exVersion);
		public abstract void register_onchange(System.Action onchange);
	}
}
