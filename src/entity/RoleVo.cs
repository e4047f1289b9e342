namespace entity
{
    /// <summary>
    /// Row of the Role table. All int fields must parse with int.Parse.
    /// </summary>
    public class RoleVo : libs.core.BaseEntity<RoleVo>
    {
		public int	id	 ;//	id	
	public string	name	 ;//	名称	
	public int	typeId	 ;//	类型	
	public int	unlock	 ;//	解锁等级	
	public int	havemax	 ;//	最多持有	
	public string	icon	 ;//	图标	
	public int	taskExp	 ;//	任务经验	
	public int	taskGold	 ;//	任务金币	
	public int	sellExp	 ;//	交易经验	
	public int	sellGold	 ;//	交易金币	
	public int	yieldExp	 ;//	产出经验	
	public int	yieldTime	 ;//	产出时间	
    }
}
