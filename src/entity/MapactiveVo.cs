namespace entity
{
    public class MapactiveVo : libs.core.BaseEntity<MapactiveVo>
    {
		/// <summary>
		/// Each JSON key fills the matching field, ignoring case.
		/// </summary>
		public int	id	 ;//	id	
	public int	type	 ;//	类型	
	public int	x	 ;//	格子（坐标 x）	
	public int	y	 ;//	格子（坐标 y）	
	public int	refresh	 ;//	刷新时间（秒）	
    }
}
