/*
 * Adds extra horizontal space between the letters of a Text component on the same object by moving
 * each character's vertices in the generated mesh. ModifyMesh pulls the vertex stream,
 * ModifyVertices shifts each character's six vertices, and the stream is rebuilt as triangles. The
 * shift grows with a character's place in its line and is offset by an alignment factor, so
 * centred and right-aligned lines keep their anchor. Setting spacing marks the vertices dirty so
 * the mesh is rebuilt with the new value.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Effects/Letter Spacing", 14)]
    public class LetterSpacing : BaseMeshEffect
    {

        [SerializeField]
        private float m_spacing;

        protected LetterSpacing() { }

        public float spacing
        {
            get
            {
                return m_spacing;
            }
            set
            {
                // Skips a mesh rebuild when the value has not changed.
                if (m_spacing == value)
                    return;
                m_spacing = value;
                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
                return;

            List<UIVertex> verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);

            ModifyVertices(verts);

            // GetUIVertexStream returns the vertices in triangle-list order, so after the old mesh
            // is cleared they are added back with AddUIVertexTriangleStream.
            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
        }

        /// <summary>
        /// Modify the vertices with letter spacing
        /// </summary>
        /// <remarks>
        /// Each char is 6 vertices.  Spacing is horizontal character space between.  All spacing must be 
        /// accounted for within the character's vertices.  Does not work for characters with scale != 1.
        /// </remarks> 
        /// <param name="verts">Vertices of text to be modified</param> 
        public void ModifyVertices(List<UIVertex> verts)
        {
            if (!IsActive())
                return;

            Text text = GetComponent<Text>();
            if (text == null)
            {
                Debug.LogWarning("LetterSpacing: Missing Text component");
                return;
            }

            // The walk below takes six stream vertices per character, newlines included, in the
            // order the characters appear in the text.
            string[] lines = text.text.Split('\n');

            // modifier per character based on alignment 
            float alignmentFactor = 0;
            switch (text.alignment)
            {
                case TextAnchor.LowerLeft:
                case TextAnchor.MiddleLeft:
                case TextAnchor.UpperLeft:
                    alignmentFactor = 0;
                    break;
                case TextAnchor.LowerCenter:
                case TextAnchor.MiddleCenter:
                case TextAnchor.UpperCenter:
                    alignmentFactor = 0.5f;
                    break;
                case TextAnchor.LowerRight:
                case TextAnchor.MiddleRight:
                case TextAnchor.UpperRight:
                    alignmentFactor = 1;
                    break;
            }

            // for each character (6 vertices)            

            float letterSpacing = spacing * text.fontSize / 100;
            float alignModifier = 0f;

            int currentVert = 0;
            for (int lineIdx = 0; lineIdx < lines.Length; lineIdx++)
            {

                string line = lines[lineIdx];

                // calculate left-shift adjustment per alignment 
                alignModifier = (line.Length - 1) * letterSpacing * alignmentFactor;

                for (int charIndex = 0; charIndex < line.Length; charIndex++)
                {
                    // Spacing is applied as adjusting the x size, based on precalculated spacing modifier
                    int index0 = currentVert * 6;
                    int index1 = currentVert * 6 + 1;
                    int index2 = currentVert * 6 + 2;
                    int index3 = currentVert * 6 + 3;
                    int index4 = currentVert * 6 + 4;
                    int index5 = currentVert * 6 + 5;

                    //skip triangledata i++ 
                    if (index5 > verts.Count - 1) return;

                    UIVertex vert0 = verts[index0];
                    UIVertex vert1 = verts[index1];
                    UIVertex vert2 = verts[index2];
                    UIVertex vert3 = verts[index3];
                    UIVertex vert4 = verts[index4];
                    UIVertex vert5 = verts[index5];

                    // Character i moves by letterSpacing*i - alignModifier.
                    Vector3 modificator = Vector3.right * (letterSpacing * charIndex - alignModifier);

                    vert0.position += modificator;
                    vert1.position += modificator;
                    vert2.position += modificator;
                    vert3.position += modificator;
                    vert4.position += modificator;
                    vert5.position += modificator;

                    // UIVertex is a struct, so the changed copies must be written back into the
                    // list.
                    verts[index0] = vert0;
                    verts[index1] = vert1;
                    verts[index2] = vert2;
                    verts[index3] = vert3;
                    verts[index4] = vert4;
                    verts[index5] = vert5;

                    currentVert++;
                }

                // skip past the newline character
                currentVert++;
            }
        }
    }
}
