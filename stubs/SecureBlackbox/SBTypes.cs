// Stands in for the vendor's SBTypes namespace: ByRefParam<T>, the holder through which the async wrappers pass a ref argument.
namespace SBTypes
{
	public class ByRefParam<T>
	{
		public T m_Value;
	}
}
