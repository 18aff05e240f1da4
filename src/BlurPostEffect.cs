/*
 * Blurs the image by blitting it down through successively halved temporary textures, then back up
 * the same chain into dest.
 */
using UnityEngine;

[ExecuteInEditMode, ImageEffectAllowedInSceneView]
public class BlurPostEffect : MonoBehaviour
{
    public int intensity = 1;

    RenderTexture[] renderTextures = new RenderTexture[30];


    private void OnRenderImage(RenderTexture source, RenderTexture dest)
    {
        int width = source.width;
        int height = source.height;

        RenderTexture last = source;
        int i = 0;
        RenderTexture temp = null;

        // Sides halve each pass until either would drop below 2, so i ends as the level count:
        // intensity 3 on 800x600 makes 400x300, 200x150 and 100x75, and i is 3.
        for ( ; i < this.intensity; i++)
        {
            width /= 2;
            height /= 2;

            if ( width < 2 || height < 2)
            {
                break;
            }

            temp = this.renderTextures[i] = RenderTexture.GetTemporary(width, height, 0, source.format);

            // ブラー処理
            Graphics.Blit(last, temp);
            last = temp;
        }

        // Level i-1 is already in last, so upsampling starts at i-2; with one level or none the
        // loop is skipped.
        i -= 2;

        for (; i >= 0; i--)
        {
            temp = this.renderTextures[i];

            // ブラー処理
            Graphics.Blit(last, temp);

            // 開放
            this.renderTextures[i] = null;
            RenderTexture.ReleaseTemporary(last);

            last = temp;
        }

        Graphics.Blit(last, dest);
        // When no level was made, last is source, which is not a temporary and is not released.
        if (last != source)
        {
            RenderTexture.ReleaseTemporary(last);
        }
    }
}
