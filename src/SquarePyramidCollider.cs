/*
 * Builds a square pyramid mesh with its apex at the local origin and its square base at z =
 * height, and gives the same mesh to both the MeshFilter and the MeshCollider. With fitWithLight
 * set, the height and half-angle come from the Light's range and spot angle. Nothing is built
 * until SetCollider is called, and OnExit fires whenever the object is disabled.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter)),RequireComponent(typeof(MeshCollider)), 
 RequireComponent(typeof(Light))]
public class SquarePyramidCollider : MonoBehaviour {
    /// <summary>
    /// プレイヤーの光に合わせるかどうか
    /// </summary>
    [SerializeField] bool fitWithLight = false;

    /// <summary>
    /// プレイヤーのライト
    /// </summary>
    [SerializeField] Light handLight;

    public event System.Action OnExit;

    /// <summary>
    /// メッシュ生成用コンポーネント
    /// </summary>
    [SerializeField] MeshFilter filter;

    /// <summary>
    /// メッシュコライダー
    /// </summary>
    [SerializeField] MeshCollider meshCollider;

    Mesh mesh;

    /// <summary>
    /// 四角錐の 
    /// 高さ
    /// </summary>
    [SerializeField] float height;

    /// <summary>
    /// 四角錐の 
    /// 角度
    /// </summary>
    [SerializeField] float angle;

    /// <summary>
    /// 比率計算後の底面の中心点から各頂点の距離
    /// </summary>
    float point;

    Vector3[] vertices;

    /// <summary>
    /// The first two triangles form the base from vertices 0 to 3. The other four join each base
    /// edge to the apex, vertex 4.
    /// </summary>
    readonly int[] triangles = {
        0, 1, 2,
        0, 2, 3,
        0, 4, 1,
        1, 4, 2,
        3, 2, 4,
        3, 4, 0
    };

    public void SetCollider() {
        mesh = new Mesh();

        if (fitWithLight) {
            height = handLight.range;
            // The spot angle is the full cone width, so it is halved here. A 60-degree spot gives
            // 30.
            angle = handLight.spotAngle * 0.5f;
        }

        // Sets the half side of the base. For example, a height of 10 at 45 degrees gives a point
        // of 10, so the base runs from -10 to 10.
        point = height * Mathf.Tan(angle * Mathf.Deg2Rad);

        if (point == 0) {
            // A zero half side would collapse the base, so it is widened to 0.1.
            point += 0.1f;
        }

        mesh.vertices = new[] {
            new Vector3(-point, -point, height),
            new Vector3(point, -point, height),
            new Vector3(point, point, height),
            new Vector3(-point, point, height),
            Vector3.zero // 最後に0を追加
        };
        mesh.triangles = triangles;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();

        // The same Mesh instance is shared by the renderer and the collider.
        filter.sharedMesh = mesh;
        // メッシュコライダーにメッシュを設定
        meshCollider.sharedMesh = mesh;
    }

    private void OnDisable() {
        OnExit?.Invoke();
    }
}
