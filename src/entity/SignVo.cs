namespace entity
{
    public class SignVo : libs.core.BaseEntity<SignVo>
    {
		/// <summary>
		/// Each JSON key fills the matching field, ignoring case.
		/// </summary>
		public int	id	 ;//	id	
	public int	month	 ;//	月份	
	public int	day	 ;//	天数	
	public int	type	 ;//	奖励类型	
	public int	rewardId	 ;//	奖励	
    }
}
