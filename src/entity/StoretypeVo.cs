/*
 * Config row of id, name and icon, filled through BaseEntity.
 */
namespace entity
{
    public class StoretypeVo : libs.core.BaseEntity<StoretypeVo>
    {
		public int	id	 ;//	id	
	public string	name	 ;//	名称	
	public string	icon	 ;//	图片	
    }
}
