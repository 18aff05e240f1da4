/*
 * A UI Text that, when m_isIgnoreAutoSpaceNewLine is set, swaps each half-width space for '|' so
 * line wrapping cannot break at it and remembers where the spaces were. It then builds the mesh
 * itself, leaving out the quads at those positions. The spaces therefore render as blank gaps the
 * width of '|', and the text wraps only elsewhere.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// 半角スペースで改行を起こさせないText機能の拡張
/// </summary>
public class TextExtention : Text
{
    private int[] m_whiteSpaceIndexies;       // 半角スペースのインデックスリスト
    private const char m_tempCharacter = '|';   // 仮の文字

    private readonly UIVertex[] m_TempVerts = new UIVertex[4];
    private string m_replacedText = string.Empty;

    [Tooltip("半角スペースで自動改行する機能を無効にするか")]
    [SerializeField] private bool m_isIgnoreAutoSpaceNewLine = true;

    protected TextExtention()
    {
    }

    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        // 自動改行を無効にしていなければ通常のOnPopulateMeshを適用
        if (!m_isIgnoreAutoSpaceNewLine)
        {
            base.OnPopulateMesh(toFill);
            return;
        }

        if (font == null)
        {
            return;
        }

        // 半角スペースを仮の文字コードに置き換えて（改行しないようにするため）改行コードをつける
        if (m_Text != m_replacedText)
        {
            m_whiteSpaceIndexies = AnyIndexOf(m_Text);      // 半角スペースのインデックスを保持
            m_Text = m_Text.Replace(' ', m_tempCharacter);  // 半角スペースを仮の文字コードに置き換える
            SetLayoutDirty();
            m_replacedText = m_Text;
        }

        // 基本的な初期設定を行う
        m_DisableFontTextureRebuiltCallback = true;

        Vector2 extents = rectTransform.rect.size;
        var settings = GetGenerationSettings(extents);
        cachedTextGenerator.Populate(text, settings);

        Rect rect = rectTransform.rect;
        Vector2 textAnchorPivot = GetTextAnchorPivot(alignment);
        Vector2 roundingOffset = Vector2.zero;
        roundingOffset.x = textAnchorPivot.x == 1 ? rect.xMax : rect.xMin;
        roundingOffset.y = textAnchorPivot.y == 0 ? rect.yMin : rect.yMax;
        // roundingOffset is how far the anchored corner moves when snapped to a pixel; when it is
        // zero the second loop skips adding it per vertex.
        roundingOffset = PixelAdjustPoint(roundingOffset) - roundingOffset;

        IList<UIVertex> verts = cachedTextGenerator.verts;
        // The generator works in pixels, so positions are scaled back: pixelsPerUnit 2 halves each
        // coordinate.
        float unitsPerPixel = 1 / pixelsPerUnit;
        // The generator's final four vertices are never copied.
        int vertCount = verts.Count - 4;

        toFill.Clear();

        // 一文字ごとに見ていく
        // そのときに仮の文字ではないか調べて、
        // 仮の文字でないのなら通常のOnPopulateMeshを反映させるという方法
        if (roundingOffset != Vector2.zero)
        {
            for (int i = 0; i < vertCount; ++i)
            {
                // i & 3 is the slot in the current quad; when slot 3 is filled, quad i/4 is
                // complete, e.g. i = 7 closes quad 1, which is taken to be the character at index
                // 1 of the text.
                int tempVertsIndex = i & 3;
                m_TempVerts[tempVertsIndex] = verts[i];
                m_TempVerts[tempVertsIndex].position *= unitsPerPixel;
                m_TempVerts[tempVertsIndex].position.x += roundingOffset.x;
                m_TempVerts[tempVertsIndex].position.y += roundingOffset.y;
                if (tempVertsIndex == 3)
                {
                    int index = (i / 4);
                    if (IsMatchTempIndex(index))
                    {
                        continue;
                    }
                    toFill.AddUIVertexQuad(m_TempVerts);
                }
            }
        }
        else
        {
            for (int i = 0; i < vertCount; ++i)
            {
                int tempVertsIndex = i & 3;
                m_TempVerts[tempVertsIndex] = verts[i];
                m_TempVerts[tempVertsIndex].position *= unitsPerPixel;
                if (tempVertsIndex == 3)
                {
                    int index = (i / 4);
                    if (IsMatchTempIndex(index))
                    {
                        continue;
                    }
                    toFill.AddUIVertexQuad(m_TempVerts);
                }
            }
        }
        m_DisableFontTextureRebuiltCallback = false;
    }

    /// <summary>
    /// 入力値内の半角スペースの箇所をすべて保持する
    /// </summary>
    /// <returns>半角スペースのインデックスリスト</returns>
    /// <param name="text">入力値</param>
    /// <param name="temp">任意の文字指定がある場合（省略可）</param>
    private int[] AnyIndexOf(string text, char temp = ' ')
    {
        List<int> indexList = new List<int>();
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] == temp)
            {
                indexList.Add(i);
            }
        }
        return indexList.ToArray();
    }

    /// <summary>
    /// 引数のインデックスが半角スペースの箇所と一致しているか判定
    /// </summary>
    ///  <param name="index">テキスト中の文字列のインデックス</param>
    /// <returns>一致している場合はtrueを返す</returns>
    private bool IsMatchTempIndex(int index)
    {
        if (m_whiteSpaceIndexies == null)
        {
            return false;
        }
        return 0 <= System.Array.IndexOf(m_whiteSpaceIndexies, index);
    }
}
