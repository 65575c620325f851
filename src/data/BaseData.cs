/*
 * Shared base giving each data row an id_ and a flag_ bitmask tested by Check.
 */
using java.io;

namespace data
{
	public class BaseData
	{	
		public int id_;
		
	    public int flag_;
		
		public BaseData ()
		{
		}
		

		public bool Check(int bit){
			return (flag_ & bit) != 0;
		}
	}
}
