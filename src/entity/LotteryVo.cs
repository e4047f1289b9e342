namespace entity
{
    /// <summary>
    /// Row of the Lottery table, keyed by id.
    /// </summary>
    public class LotteryVo : libs.core.BaseEntity<LotteryVo>
    {
		public int	id	 ;//	id	
	public int	labelId	 ;//	卡池id	
	public int	typeId	 ;//	奖品类型（1：道具，2：建筑）	
	public string	itemName	 ;//	奖品名称	
	public int	itemId	 ;//	奖品值	
	public int	itemNum	 ;//	奖品数量	
	public int	odds	 ;//	基础概率	
	public int	luckodds	 ;//	幸运概率	
	public int	needMoney	 ;//	钱庄所需的货币	
    }
}
