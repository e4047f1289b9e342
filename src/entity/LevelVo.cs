namespace entity
{
    /// <summary>
    /// Row of the Level table, loaded by stripping "Vo" from the class name.
    /// </summary>
    public class LevelVo : libs.core.BaseEntity<LevelVo>
    {
		public int	id	 ;
	public int	level	 ;//	等级
	public int	exp	 ;//	所需经验
	public int	happly	 ;//幸福度上限
	public int	diamond	 ;//钻石加赠
	public int	gold	 ;//金币加赠
	/// <summary>
	/// Filled from a JSON array, and each element is stored as text, even numbers.
	/// </summary>
	public string[]	reward	 ;//	奖励
	public int	build1	 ;//	解锁建筑
	public int	build2	 ;//	解锁建筑
	public int	item1	 ;//	解锁物品
	public int	item2	 ;//	解锁物品
	public int	item3	 ;//	解锁物品
	public int	odds1	 ;//挖到物品1的几率
	public int	odds2	 ;//挖到物品2的几率
	public int	odds3	 ;//挖到物品3的几率
	public int	odds4	 ;//空手出现几率
    }
}
