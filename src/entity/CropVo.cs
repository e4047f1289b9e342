namespace entity
{
    /// <summary>
    /// Row of the Crop table, loaded by stripping "Vo" from the class name.
    /// </summary>
    public class CropVo : libs.core.BaseEntity<CropVo>
    {
		public int	id	 ;//	id	
	public string	name	 ;//	名称	
	public int	unlock	 ;//	解锁等级	
	public string	shape1	 ;//	第一阶段外观	
	public string	shape2	 ;//	第二阶段外观	
	public string	shape3	 ;//	第三阶段外观	
	public string	shape4	 ;//	第四阶段外观	
	/// <summary>
	/// The four time fields must hold whole numbers for int.Parse.
	/// </summary>
	public int	time1	 ;//	时间一（秒）	
	public int	time2	 ;//	时间二（秒）	
	public int	time3	 ;//	时间三（秒）	
	public int	time4	 ;//	时间四（秒）	
	public int	hatime	 ;//	基础生产时间	
	public int	hstime	 ;//	提升生产时间	
	public int	price	 ;//	基础金币价格	
	public int	sx	 ;//	宽度（格子数量）	
	public int	sy	 ;//	长度（格子数量）	
	public int	itemId1	 ;//	物品ID	
    }
}
