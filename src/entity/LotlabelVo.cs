namespace entity
{
    /// <summary>
    /// Row of the Lotlabel table.
    /// </summary>
    public class LotlabelVo : libs.core.BaseEntity<LotlabelVo>
    {
		public int	id	 ;//	id	
	public string	name	 ;//	名称	
	public int	luckTotal	 ;//	幸运100%的次数	
	/// <summary>
	/// otime stays as text, while etime must parse as an int.
	/// </summary>
	public string	otime	 ;//	开始时间	
	public int	etime	 ;//	结束时间	
	public int	bind	 ;//	绑定类型	
	public int	priceType	 ;//	单次抽奖价格类型	
	public int	price	 ;//	单次抽奖价格	
	public int	numPriceType	 ;//	10次抽奖价格类型	
	public int	numPrice	 ;//	10次抽奖价格	
    }
}
