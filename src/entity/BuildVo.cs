namespace entity
{
    public class BuildVo : libs.core.BaseEntity<BuildVo>
    {
		/// <summary>
		/// Each JSON key fills the field of the same name, ignoring case.
		/// </summary>
		public int	id	 ;//	id	
	public string	name	 ;//	名称	
	public int	typeId	 ;//	类型id	填1（约定）
	public int	unlock	 ;//	解锁等级	
	/// <summary>
	/// Holds the raw JsonData only when the table value is a JSON object; a JSON array here gives
	/// null.
	/// </summary>
	public LitJson.JsonData	increment	 ;//	带动建筑	已解锁的建筑提升等级（做标记）
	public int	complete	 ;//	以领取奖励	
	public string	icon	 ;//	图标	
	public int	continuous	 ;//	连续领取	建生产生活2个类型，生产标记1，生活2
	public int	ctime	 ;//	领取时间（秒）	
	/// <summary>
	/// Whole-number field, so the table value must pass int.Parse.
	/// </summary>
	public int	hatime	 ;//	基础生产/建设速度/位	建造时间根据这里的数据计算最终的
	public int	hstime	 ;//	提升生产/建设速度/位
	public int	price	 ;//	基础金币价格	
	public int	sx	 ;//	宽度	
	public int	sy	 ;//	长度	
	public int	obstacle	 ;//	前置障碍ID	
	public int	itemId1	 ;//	物品ID	
	public int	itemId2	 ;//	物品ID	
	public int	itemId3	 ;//	物品ID	
	public int	itemId4	 ;//	物品ID	
	public int	itemId5	 ;//	物品ID	
	public int	itemId6	 ;//	物品ID	
	public int	itemId7	 ;//	物品ID	
	public int	itemId8	 ;//	物品ID	
    }
}
