namespace entity
{
    public class RolepriceVo : libs.core.BaseEntity<RolepriceVo>
    {
		/// <summary>
		/// Row of the Roleprice table, loaded by stripping "Vo".
		/// </summary>
		public int	id	 ;//	id	
	public int	num	 ;//	数量	
	public int	inctype	 ;//	类型	
	public int	money	 ;//	递增价格	
	public int	time	 ;//	递增时间（分钟）	
    }
}
