namespace entity
{
    public class StoreVo : libs.core.BaseEntity<StoreVo>
    {
		public int	id	 ;//	id	
	public string	name	 ;//	名称	
	public int	typeId	 ;//	类型	
	public int	itemId	 ;//	物品	
	/// <summary>
	/// The table key must match lableId as spelled, case aside.
	/// </summary>
	public int	lableId	 ;//	标签id，参照枚举	
	public int	order	 ;//	排序	
	public int	priceType	 ;//	价格类型	
	public int	price	 ;//	价格	
	public string	otime	 ;//	开始时间	
	public int	sustain	 ;//	持续时间	手动踢出时间（分）
    }
}
