/*
 * Fits the board camera to the screen's aspect ratio. Awake fills the shared static
 * CAVE_RECT_MODIFIER with values for the design-resolution ratio. Start then builds six presets,
 * picks the one whose Ratio lies closest to Screen.width / Screen.height, and stores it in
 * CAVE_RECT_MODIFIER. It also copies that preset's CameraSize to the main camera's
 * orthographicSize. Anything reading CAVE_RECT_MODIFIER between Awake and Start sees the Awake
 * values.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoardCameraScaler : MonoBehaviour
{
	private const float DEFAULT_SCALE = 3.8f; // lanterns scale

	/// <summary>
	/// This is the design width over height, doubled; it is the camera size of the design-ratio
	/// preset.
	/// </summary>
	public static float DEFAULT_CAMERA_SIZE = UIConsts.DESIGN_RESOLUTION.x / UIConsts.DESIGN_RESOLUTION.y * 2;
    /// <summary>
    /// The field is static, so every BoardCameraScaler writes the same value, and the last Start to
    /// run decides it.
    /// </summary>
    public static CaveRectModifier CAVE_RECT_MODIFIER;

	void Awake()
	{
		CAVE_RECT_MODIFIER.Name = "1366x768";
		CAVE_RECT_MODIFIER.Ratio = UIConsts.DESIGN_RESOLUTION.x / UIConsts.DESIGN_RESOLUTION.y;
		CAVE_RECT_MODIFIER.CameraSize = DEFAULT_CAMERA_SIZE;
		CAVE_RECT_MODIFIER.CaveRectDyMin = -1;
		CAVE_RECT_MODIFIER.CaveRectDyMax = 0;
		CAVE_RECT_MODIFIER.CaveRectCircleDy = -2;

		// LanternExtraDx is not set here, so until Start runs it keeps whatever value the static
		// field already held.
		CAVE_RECT_MODIFIER.LanternExtraDy = 0;
		CAVE_RECT_MODIFIER.LanternScale = DEFAULT_SCALE;
	}

	void Start()
	{
		RescaleBoardCamera();
	}

	private void RescaleBoardCamera()
	{
        // CaveRectModifier is a struct, so Add stores a copy, and camRect can be refilled without
        // changing entries already added. Each block sets all nine fields, so no value carries
        // over from the previous preset.
        List<CaveRectModifier> CAVE_RECT_MODIFIERS = new List<CaveRectModifier>();
        CaveRectModifier camRect;
        camRect.Name = "1366x768";
        camRect.Ratio = UIConsts.DESIGN_RESOLUTION.x / UIConsts.DESIGN_RESOLUTION.y;
        camRect.CameraSize = DEFAULT_CAMERA_SIZE;
        camRect.CaveRectDyMin = -1;
        camRect.CaveRectDyMax = 0;
        camRect.CaveRectCircleDy = -2;
        camRect.LanternExtraDx = 0.15f;
        camRect.LanternExtraDy = 0.2f;
        camRect.LanternScale = DEFAULT_SCALE;
        CAVE_RECT_MODIFIERS.Add(camRect);

		camRect.Name = "4x3";
		camRect.Ratio = 4/3f;
		camRect.CameraSize = 4.746702f;
		camRect.CaveRectDyMin = -3;
		camRect.CaveRectDyMax = 0;
		camRect.CaveRectCircleDy = -1;
		camRect.LanternExtraDx = 0.1f;
		camRect.LanternExtraDy = -0.25f;
		camRect.LanternScale = DEFAULT_SCALE;
		CAVE_RECT_MODIFIERS.Add(camRect);

		camRect.Name = "5x4";
		camRect.Ratio = 5f/4f;
		camRect.CameraSize = 4.84f;
		camRect.CaveRectDyMin = -3;
		camRect.CaveRectDyMax = 0;
		camRect.CaveRectCircleDy = -1;
		camRect.LanternExtraDx = 0.1f;
		camRect.LanternExtraDy = -0.2f;
		camRect.LanternScale = DEFAULT_SCALE;
		CAVE_RECT_MODIFIERS.Add(camRect);

		camRect.Name = "3x2";
		camRect.Ratio = 3/2f;
		camRect.CameraSize = 4.218108f;
		camRect.CaveRectDyMin = -2;
		camRect.CaveRectDyMax = 0;
		camRect.CaveRectCircleDy = -1;
		camRect.LanternExtraDx = 0.1f;
		camRect.LanternExtraDy = -0.3f;
		camRect.LanternScale = DEFAULT_SCALE;
		CAVE_RECT_MODIFIERS.Add(camRect);

		camRect.Name = "16x10";
		camRect.Ratio = 1.6f;
		camRect.CameraSize = 4.2f;
		camRect.CaveRectDyMin = -2;
		camRect.CaveRectDyMax = 0;
		camRect.CaveRectCircleDy = -1;
		camRect.LanternExtraDx = 0.15f;
		camRect.LanternExtraDy = -0.4f;
		camRect.LanternScale = DEFAULT_SCALE;
		CAVE_RECT_MODIFIERS.Add(camRect);

		camRect.Name = "16x9";
		camRect.Ratio = 16/9f;
		camRect.CameraSize = 3.59f;
		camRect.CaveRectDyMin = -1;
		camRect.CaveRectDyMax = 0;
		camRect.CaveRectCircleDy = -2;
		camRect.LanternExtraDx = 0.15f;
		camRect.LanternExtraDy = -0.2f;
		camRect.LanternScale = DEFAULT_SCALE;
		CAVE_RECT_MODIFIERS.Add(camRect);

        // The nearest ratio wins, and the strict < keeps the earlier entry on a tie. For a
        // 1280x1024 screen the ratio is 1.25, exactly the "5x4" entry's ratio, so that entry is
        // picked unless the first entry's ratio is equally close.
        float deviceRatio = Screen.width / (float)Screen.height;
        int needableInd = 0;
        float needableDelta = Mathf.Abs(CAVE_RECT_MODIFIERS[needableInd].Ratio - deviceRatio);
        for (int i = 1; i < CAVE_RECT_MODIFIERS.Count; i++)
        {
            float delta = Mathf.Abs(CAVE_RECT_MODIFIERS[i].Ratio - deviceRatio);
            if (delta < needableDelta)
            {
                needableInd = i;
                needableDelta = delta;
            }
        }
        CAVE_RECT_MODIFIER = CAVE_RECT_MODIFIERS[needableInd];

		// Only CameraSize is applied to the camera; the other fields of the chosen preset are just
		// stored.
		Camera.main.orthographicSize = CAVE_RECT_MODIFIER.CameraSize;
	}
}
