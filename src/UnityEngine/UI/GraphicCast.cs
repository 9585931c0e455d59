/*
 * A Graphic whose mesh is cleared, so it draws nothing at run time yet is still a UI Graphic, and
 * which outlines its rect with a half-transparent gizmo in the editor.
 */
using UnityEngine;

namespace UnityEngine.UI
{
	public class GraphicCast : Graphic
	{
		#region Unity Function
		private void OnDrawGizmos()
		{
			//ギズモを半透明の白にする
			Gizmos.color = new Color(1,1,1,0.5f);
			//レクトトランスフォームのコンポーネント取得
			RectTransform rect = rectTransform;
			//Quadの半分のサイズを求めておく
			Vector3 half = rect.sizeDelta * 0.5f;
			//もう一方の対角線方向のベクトルを求めておく
			Vector3 widthVec = half - Vector3.right * half.x * 2;
			//Quadの中心位置を取得しておく
			Vector3 center = rect.position;
			//Quadのメッシュ描画
			Gizmos.DrawLine(center - widthVec, center - half);
			// widthVec is (-half.x, half.y), so center ± half and center ± widthVec are the four
			// corners, and these lines are the rect's edges placed around the transform position.
			Gizmos.DrawLine(center + widthVec, center + half);
			Gizmos.DrawLine(center - widthVec, center + half);
			Gizmos.DrawLine(center + widthVec, center - half);

		}
		#endregion

		/// <summary>
		/// 実行時にメッシュは表示を消す
		/// </summary>
		protected override void OnPopulateMesh(VertexHelper vh)
		{
			base.OnPopulateMesh(vh);
			vh.Clear();
		}
	}
}
