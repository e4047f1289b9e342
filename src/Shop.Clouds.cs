using DG.Tweening;

public partial class Shop
{
	/// <summary>
	/// 云朵左右飘动，往返不停
	/// </summary>
	private void cloudTween()
	{
		for (int i = 0; i < __img_cloud.Length; i++)
		{
			UnityEngine.RectTransform cloud = __img_cloud[i].GetComponent<UnityEngine.RectTransform>();
			// Neighbouring clouds drift in opposite directions at slightly different speeds.
			float x = cloud.anchoredPosition.x + (i % 2 == 0 ? 40f : -40f);
			cloud.DOAnchorPos(new UnityEngine.Vector2(x, cloud.anchoredPosition.y), 4f + i).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
		}
	}
}
