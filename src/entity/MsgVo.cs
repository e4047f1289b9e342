namespace entity
{
    public class MsgVo : libs.core.BaseEntity<MsgVo>
    {
		/// <summary>
		/// Each JSON key fills the matching field, ignoring case.
		/// </summary>
		public int	id	 ;//	id	
	public int	type	 ;//	类型	
	public string	text	 ;//	消息	
    }
}
