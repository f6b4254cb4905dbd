using UnityEngine;

/// <summary>
/// A paintable item: it starts neutral and takes the colour of a live ball that touches it.
/// </summary>
public class ColorableItem : AdvancedMB
{
    [AutoFill] private Renderer renderer;

    public int size = 10;

    public ColorBumpColor color { get; private set; }

    private void Start()
    {
        ColorBumpManager.Instance.items.Add(this);
        SetColor(ColorBumpManager.Instance.NeutralColor, false);
    }

    private void OnCollisionEnter(Collision other)
    {
        var player = other.collider.GetComponentInParent<ColorPlayer>();
        if (player && !player.Dead && player.color != color)
            SetColor(player.color, true);
    }

    /// <summary>
    /// With score set, the size is added to the new colour's score and a splash plays in that
    /// colour.
    /// </summary>
    public void SetColor(ColorBumpColor newColor, bool score)
    {
        color = newColor;
        renderer.sharedMaterial = newColor.material;
        if (!score) return;
        newColor.AddScore(this);
        Instantiate(ColorBumpManager.Instance.splashParticle).transform._A(t => t.position = transform.position)
            .GetComponentsInChildren<ParticleSystem>().IEnumForEach(p =>
            {
                var main = p.main;
                main.startColor = (Color) newColor;
            });
    }
}
