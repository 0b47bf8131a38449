/*
 * Holds inspector-set colour palettes for each time of day and writes sky gradients into the
 * vertex colours of a sky plane mesh. Awake publishes the instance and builds a six-entry colour
 * buffer. SetSkyColors refills that buffer and pushes it to the mesh, and GetSkyColors reads the
 * same vertex slots back. Start applies the dawn sky and the dawn ambient light.
 */
using System.Collections.Generic;
using UnityEngine;

public class DayNightHelper : MonoBehaviour {
    [Header("Dawn")]
	public Color dawnTopColor;
	public Color dawnMidColor;
	public Color dawnBottomColor;
    public Color dawnAmbientColor;
    public Color dawnFogColor;
    public Color dawnLightColor;
    public Texture dawnTexture;

    [Header("Day")]
	public Color dayTopColor;
	public Color dayMidColor;
	public Color dayBottomColor;
    public Color dayAmbientColor;
    public Color dayFogColor;
    public Color dayLightColor;
    public Texture dayTexture;

    [Header("Dusk")]
	public Color duskTopColor;
	public Color duskMidColor;
	public Color duskBottomColor;
    public Color duskAmbientColor;
    public Color duskFogColor;
    public Color duskLightColor;
    public Texture duskTexture;

    [Header("Night")]
	public Color nightTopColor;
	public Color nightMidColor;
	public Color nightBottomColor;
    public Color nightAmbientColor;
    public Color nightFogColor;
    public Color nightLightColor;
    public Texture nightTexture;

    [Header("Rain")]
	public Color rainTopColor;
	public Color rainMidColor;
	public Color rainBottomColor;
    public Color rainAmbientColor;
    public Color rainFogColor;
    public Color rainLightColor;

    [Header("Other")]
    public GameObject skyPlane;
    public Color firstPersonCameraColor;
    public Color topDownCameraColor;

    /// <summary>
    /// Reusable six-entry buffer with one colour per sky-plane vertex. Mesh.SetColors only accepts
    /// it when its length equals the mesh's vertex count.
    /// </summary>
    private List<Color> colors;

    public static DayNightHelper Instance { get; private set; }

    public void Awake() {
        Instance = this;
        colors = new List<Color>();
        colors.Add(Color.white);
        colors.Add(Color.white);
        colors.Add(Color.white);
        colors.Add(Color.white);
        colors.Add(Color.white);
        colors.Add(Color.white);
    }

    public void Start() {
        SetDawnColors();
        RenderSettings.ambientLight = dawnAmbientColor;
    }

    /// <summary>
    /// Returns white for all three colours when there is no sky plane. Otherwise it reads vertex 1
    /// as top, 0 as mid and 4 as bottom, matching the slots SetSkyColors writes.
    /// </summary>
    public void GetSkyColors(out Color topColor, out Color midColor, out Color bottomColor) {
        topColor = Color.white;
        midColor = Color.white;
        bottomColor = Color.white;

        if (skyPlane == null) {
            return;
        }

        MeshFilter meshFilter = skyPlane.GetComponent<MeshFilter>();
        Mesh mesh = meshFilter.sharedMesh;

        Color[] colorsArray = mesh.colors;
        topColor = colorsArray[1];
        midColor = colorsArray[0];
        bottomColor = colorsArray[4];
    }

    /// <summary>
    /// Writes through sharedMesh, so the change shows on every renderer that uses that mesh asset.
    /// Vertices 1 and 2 get the top colour, 0 and 3 get mid, and 4 and 5 get bottom.
    /// </summary>
    public void SetSkyColors(Color topColor, Color midColor, Color bottomColor) {
        if (skyPlane == null) {
            return;
        }

        MeshFilter meshFilter = skyPlane.GetComponent<MeshFilter>();
        Mesh mesh = meshFilter.sharedMesh;

        colors[0] = midColor;
        colors[1] = topColor;
        colors[2] = topColor;
        colors[3] = midColor;
        colors[4] = bottomColor;
        colors[5] = bottomColor;

        mesh.SetColors(colors);
    }

    public void SetDawnColors() {
        SetSkyColors(dawnTopColor, dawnMidColor, dawnBottomColor);
    }

    public void SetDayColors() {
        SetSkyColors(dayTopColor, dayMidColor, dayBottomColor);
    }
}
