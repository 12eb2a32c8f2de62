/*
 * Entity that describes one game server: id, name, address and port, maximum and current user
 * counts. All of these are settable properties with no checks.
 */
namespace AlsaVik
{
	public class xSysGameServer : xEntity
	{
		public byte ServerID
		{
		    get;
		    set;
		}
		public string ServerName
		{
		    get;
		    set;
		} 
		public string Address
		{
		    get;
		    set;
		}
		public ushort Port
		{
		    get;
		    set;
		}
		public ushort MaxUser
		{
		    get;
		    set;
		}
		public ushort CurrUser
		{
		    get;
		    set;
		}

		public xSysGameServer  ()
			: base()
		{
		}
	}
}
