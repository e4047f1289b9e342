/*
 * Config row with an id and a price, filled through BaseEntity.
 */
namespace entity
{
    public class OpenqueueVo : libs.core.BaseEntity<OpenqueueVo>
    {
		public int	id	 ;//	开启队列	
	public int	price	 ;//	钻石价格	
    }
}
