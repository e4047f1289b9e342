namespace entity
{
    /// <summary>
    /// Row of the Item table. Unknown JSON keys are logged and skipped.
    /// </summary>
    public class ItemVo : libs.core.BaseEntity<ItemVo>
    {
		public int	id	 ;//	id	
	public string	name	 ;//	名称	
	public int	typeId	 ;//	类型	
	public int	labelId	 ;//	标签id	
	public string	icon	 ;//	图标	
	public int	unlock	 ;//	解锁等级	
	public int	pileup	 ;//	是否可堆叠	
	public int	sell	 ;//	海事厅出售价格	
	public int	stime	 ;//	收获时间	
	public int	ctime	 ;//	消失时间	
	public int	exp	 ;//	经验	
	public int	diamond	 ;//	钻石	
	public int	buildId	 ;//	建造建筑ID	
	public int	effectId	 ;//	释放效果ID	
	/// <summary>
	/// Each useItem field pairs with the useNum field of the same index.
	/// </summary>
	public int	useItem1	 ;//	合成物品1	
	public int	useNum1	 ;//	合成数量1	
	public int	useItem2	 ;//	合成物品2	
	public int	useNum2	 ;//	合成数量2	
	public int	useItem3	 ;//	合成物品3	
	public int	useNum3	 ;//	合成数量3	
	public int	useItem4	 ;//	合成物品4	
	public int	useNum4	 ;//	合成数量4	
    }
}
