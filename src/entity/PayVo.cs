namespace entity
{
    /// <summary>
    /// Row of the Pay table.
    /// </summary>
    public class PayVo : libs.core.BaseEntity<PayVo>
    {
		public int	id	 ;//	id	
	public string	name	 ;//	名称	
	public int	money	 ;//	人民币	
	public int	getPriceType	 ;//	人民币对应物品类型	
	public int	getPrice	 ;//	人民币对应物品数量	
	public int	giveType	 ;//	赠送物品类型	
	public int	giveNum	 ;//	赠送物品数量	
	public int	firstDouble	 ;//	首次购买加倍	
	public int	isRecommend	 ;//	是否推荐	
	public int	isLimit	 ;//	是否限制	
	/// <summary>
	/// sdate and edate stay as raw text, and no date parsing happens on load.
	/// </summary>
	public string	sdate	 ;//	开始日期	
	public string	edate	 ;//	结束日期	
	public string	icon	 ;//	图标	
    }
}
