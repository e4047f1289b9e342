namespace entity
{
    /// <summary>
    /// Row of the Vip table. Its int fields must hold whole numbers.
    /// </summary>
    public class VipVo : libs.core.BaseEntity<VipVo>
    {
		public int	id	 ;//	id	
	public int	level	 ;//	vip等级	
	public int	money	 ;//	所需钻石	
	public string	desc	 ;//	vip描述	
	public int	sign	 ;//	签到	活动
	public int	itemId	 ;//	道具	回头处理
	public int	itemNum	 ;//	道具数量	回头处理
	public int	helper	 ;//	助手	
	public int	anchor	 ;//	记忆点数量	
	public int	farmSpeed	 ;//	农场时间加速比例	
	public int	buildSpeed	 ;//	建造时间加速比例	
	public int	workSpeed	 ;//	工厂时间加速比例	
	public int	farmOutput	 ;//	农场产出加倍	
	public int	workOutput	 ;//	工厂产出加倍	
    }
}
