namespace entity
{
    /// <summary>
    /// Row of the Boat table. The loader strips the trailing "Vo" from the class name to find the
    /// table.
    /// </summary>
    public class BoatVo : libs.core.BaseEntity<BoatVo>
    {
		public int	id	 ;//	id	
	public string	name	 ;//名称	
	public string	photo	 ;//外型	
	public string	iconphoto	 ;//图标	
	public int	uplevel	 ;//提升等级	
	public int	quality	 ;//品质	
	public int	gold	 ;//衰减基础价格	海事厅出售价格
	public int	exp	 ;//衰减每小时价格	航海经验获取
	public int	cdtime	 ;//冷却时间（秒）	可使用CD时间
    }
}
