namespace entity
{
    /// <summary>
    /// Row of the Order table. Each exp field pairs with the gold field of the same suffix.
    /// </summary>
    public class OrderVo : libs.core.BaseEntity<OrderVo>
    {
		public int	id	 ;//	id	
	public int	unlock	 ;//	解锁等级	
	public int	uplock	 ;//	影响等级	
	public int	itemId	 ;//	物品	
	public int	group	 ;//	同组只能有1个	
	public int	exp	 ;//	一级经验	
	public int	gold	 ;//	一级价格	
	public int	exp1	 ;//	二级经验	
	public int	gold1	 ;//	二级价格	
	public int	exp2	 ;//	三级经验	
	public int	gold2	 ;//	三级价格	
	public int	exp3	 ;//	四级经验	
	public int	gold3	 ;//	四级价格	
	public int	exp4	 ;//	五级经验	
	public int	gold4	 ;//	五级价格	
	public int	exp5	 ;//	六级经验	
	public int	gold5	 ;//	六级价格	
    }
}
