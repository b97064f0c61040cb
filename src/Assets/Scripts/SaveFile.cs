/*
 * Record pairing an Albin reference with a scene name for saving.
 */
using UnityEngine;

public record SaveFile
{
    public Albin albin;
    public string scene;

    public SaveFile(Albin albin, string scene)
    {
        this.albin = albin;
        this.scene = scene;
    }
}
