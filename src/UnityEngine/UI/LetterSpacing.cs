/*
 * A UI mesh effect that widens or narrows text by shifting each character's quad sideways in
 * proportion to font size. ModifyMesh takes the vertex triangle stream, ModifyVertices moves the
 * vertices, and the mesh is rebuilt from the result. Setting spacing to a new value marks the
 * graphic's vertices dirty so the effect is applied again.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
	[AddComponentMenu("UI/Effects/Letter Spacing", 14)]
	public class LetterSpacing : BaseMeshEffect
	{
		[SerializeField]
		private float m_spacing;

		protected LetterSpacing()
		{ }

		public float spacing
		{
			get { return m_spacing; }
			set
			{
				// An unchanged value returns early, which avoids a needless mesh rebuild.
				if (m_spacing == value) return;
				m_spacing = value;
				if (graphic != null)
					graphic.SetVerticesDirty();
			}
		}

		public void ModifyVertices(List<UIVertex> verts)
		{
			if (!IsActive()) return;

			var texts = GetComponents<Text>();
			if (texts == null || texts.Length < 1) return;

			foreach (Text text in texts)
			{
				string[] lines = text.text.Split('\n');

				Vector3 dist;
				// Spacing is given per 100 font units, so spacing 10 at font size 30 moves each
				// later character 3 units further along.
				float space = spacing * text.fontSize / 100;
				float alignmentFactor = 0;
				int characterCount = 0;

				//技自体の揃え位置によって平行移動量が異なる
				switch (text.alignment)
				{
					// Left alignment grows text to the right, centred text grows both ways, and
					// right-aligned text grows to the left.
					case TextAnchor.UpperLeft:
					case TextAnchor.MiddleLeft:
					case TextAnchor.LowerLeft:
						alignmentFactor = 0f;
						break;
					case TextAnchor.UpperCenter:
					case TextAnchor.MiddleCenter:
					case TextAnchor.LowerCenter:
						alignmentFactor = 0.5f;
						break;
					case TextAnchor.UpperRight:
					case TextAnchor.MiddleRight:
					case TextAnchor.LowerRight:
						alignmentFactor = 1f;
						break;
				}

				for (int line = 0; line < lines.Length; line++)
				{
					string text_left = lines[line];

					//中央寄せ、右寄せで文字数に比例してオフセットする
					float alignmentOffset = (text_left.Length - 1) * space * alignmentFactor;

					//頂点処理
					for (int i = 0; i < text_left.Length; i++)
					{
						// Each character takes six vertices in the triangle stream, two triangles
						// per quad, and characterCount walks them in stream order.
						int idx1 = characterCount * 6;
						int idx2 = (characterCount * 6) + 1;
						int idx3 = (characterCount * 6) + 2;
						int idx4 = (characterCount * 6) + 3;
						int idx5 = (characterCount * 6) + 4;
						int idx6 = (characterCount * 6) + 5;

						// Processing stops for all remaining text once this character's fourth
						// vertex lies past the end of the stream.
						if (idx4 > verts.Count - 1)
						{
							return;
						}

						UIVertex vert1 = verts[idx1];
						UIVertex vert2 = verts[idx2];
						UIVertex vert3 = verts[idx3];
						UIVertex vert4 = verts[idx4];
						UIVertex vert5 = verts[idx5];
						UIVertex vert6 = verts[idx6];

						dist = Vector3.right * (space * i - alignmentOffset);
						vert1.position += dist;
						vert2.position += dist;
						vert3.position += dist;
						vert4.position += dist;
						vert5.position += dist;
						vert6.position += dist;

						verts[idx1] = vert1;
						verts[idx2] = vert2;
						verts[idx3] = vert3;
						verts[idx4] = vert4;
						verts[idx5] = vert5;
						verts[idx6] = vert6;
						characterCount++;
					}

					//改行が行われていたら余計にカウントされているので加算する
					characterCount++;
				}
			}
		}

		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
				return;

			List<UIVertex> verts = new List<UIVertex>();
			vh.GetUIVertexStream(verts);
			ModifyVertices(verts);
			// The old geometry is cleared before the shifted triangles are added back, so no
			// vertices are doubled.
			vh.Clear();
			vh.AddUIVertexTriangleStream(verts);
		}
	}
}
