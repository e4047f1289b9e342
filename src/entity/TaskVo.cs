namespace entity
{
    /// <summary>
    /// Row of the Task table. JSON keys map to these fields, ignoring case.
    /// </summary>
    public class TaskVo : libs.core.BaseEntity<TaskVo>
    {
		public int	id	 ;//	id	
	public string	name	 ;//	名称	
	public string	desc	 ;//	描述	
	public int	level	 ;//	可领取等级	
	public int	require	 ;//	前置任务,如果前置任务为0	
	public int	type	 ;//	类型	
	public int	target	 ;//	目标	
	public int	args1	 ;//	参数1	
	public int	args2	 ;//	参数2	
	public int	exp	 ;//	经验	
	public int	gold	 ;//	金币	
	public int	diamond	 ;//	钻石	
	public int	itemId	 ;//	物品	
    }
}
