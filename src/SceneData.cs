using System.Collections.Generic;

/// <summary>
/// The per-scene data
/// </summary>
public class SceneData 
{
    /// <summary>
    /// The scene name
    /// </summary>
    public string Name;

    /// <summary>
    /// All scene's forms
    /// </summary>
    public List<FormData> Forms;

    /// <summary>
    /// The menu form, empty if no menu form
    /// </summary>
    public string Menu;

    /// <summary>
    /// This scene will be stack under current loaded scene and load forms
    /// </summary>
    public UIConsts.SCENE_ID PreloadSceneName;

    public int DesignResolutionWidth;
    public int DesignResolutionHeight;
    public float DesignMatchWidthOrHeight;

    /// <summary>
    /// Initializes a new instance of the <see cref="SceneData"/> class
    /// </summary>
    /// <param name="name">Scene name</param>
    public SceneData(string name)
    {
        Menu = string.Empty;
        Name = name;
        Forms = new List<FormData>();
        PreloadSceneName = UIConsts.SCENE_ID.NONE;
        // Zero width and height remain until a caller sets the design resolution.
        DesignResolutionWidth = 0;
        DesignResolutionHeight = 0;
        DesignMatchWidthOrHeight = 1;
    }

    /// <summary>
    /// Returns one Id per form in Forms order, duplicates included; empty Forms gives an empty
    /// array.
    /// </summary>
    public UIConsts.FORM_ID[] GetFormsArray()
    {
        List<UIConsts.FORM_ID> tmp = new List<UIConsts.FORM_ID>();

        foreach (var formData in this.Forms)
        {
            // Any form whose Id was never assigned contributes the enum's default value.
            tmp.Add(formData.Id);
        }

        return tmp.ToArray();
    }
}
