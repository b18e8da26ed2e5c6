/*
 * Gives a SpriteRenderer or UI Image its own material built from a recolor shader, with three
 * fixed input colors and three output colors taken from a color definition or set later.
 * GetMaterial creates and caches the material on first use, and Awake forces that early. SetColors
 * writes the outputs, and the original material is put back on application quit.
 */
using UnityEngine;
using UnityEngine.UI;

public class Recolor : MonoBehaviour
{
    [SerializeField]
    private ColorCollectionDefinition _definition;

    private Material _originalMaterial;
    private Material _cachedMaterial;

    private Material GetMaterial()
    {
        if (_cachedMaterial == null)
        {
            // The material is cached before SetColors runs because SetColors calls GetMaterial
            // again; with the cache filled, that call returns at once instead of creating another
            // material.
            _cachedMaterial = CreateMaterial();
            // Definition colors apply only to a created material and when all three have nonzero
            // alpha; otherwise the output colors are left unset.
            if (_cachedMaterial != null && _definition != null && _definition.Collection.Primary.a > 0f && _definition.Collection.Complementary.a > 0f && _definition.Collection.Dark.a > 0f)
            {
                SetColors(_definition.Collection.Primary, _definition.Collection.Complementary, _definition.Collection.Dark);
            }
        }

        // If no renderer or image was found, this is null and the next call tries again.
        return _cachedMaterial;
    }

    private void Awake()
    {
        GetMaterial();
    }

    private void OnApplicationQuit()
    {
        var sRend = GetComponent<SpriteRenderer>();
        if (sRend != null)
        {
            sRend.material = _originalMaterial;
        }

        var image = GetComponent<Image>();
        if (image != null)
        {
            image.material = _originalMaterial;
        }
    }

    private Material CreateMaterial()
    {
        Material mat = null;
        var sRend = GetComponent<SpriteRenderer>();
        var image = GetComponent<Image>();

        // A SpriteRenderer takes precedence; the Image is used only when no SpriteRenderer is
        // present.
        if (sRend != null)
        {
            _originalMaterial = sRend.material;
            mat = new Material(Shader.Find("Adventures and Conquest/Recolor/Sprite"));
            sRend.material = mat;
        }
        else if (image != null)
        {
            _originalMaterial = image.material;
            mat = new Material(Shader.Find("Adventures and Conquest/Recolor/UI"));
            image.material = mat;
        }
        else
        {
            Debug.LogWarning("Recolor could not find a suitable material to use");
        }

        if (mat != null)
        {
            // The input slots are pure red, green and blue; SetColors fills the matching output
            // slots in the same order.
            mat.SetColor("_Color1In", new Color(1f, 0f, 0f, 1f));
            mat.SetColor("_Color2In", new Color(0f, 1f, 0f, 1f));
            mat.SetColor("_Color3In", new Color(0f, 0f, 1f, 1f));
        }

        return mat;
    }

    public void SetColors(ColorCollection collection)
    {
        SetColors(collection.Primary, collection.Complementary, collection.Dark);
    }

    public void SetColors(Color red, Color green, Color blue)
    {
        GetMaterial().SetColor("_Color1Out", red);
        GetMaterial().SetColor("_Color2Out", green);
        GetMaterial().SetColor("_Color3Out", blue);
    }
}
