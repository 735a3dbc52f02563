/*
 * Plays the Outro component found on the child named "Outro" each time the form opens.
 */
using UnityEngine;

public class OutroUIController : BaseUIController
{
    private Outro _outro;

    protected override void Awake()
    {
        base.Awake();


        // Requires a direct child named "Outro" that carries an Outro component.
        _outro = transform.Find("Outro").GetComponent<Outro>();

    }

    public override bool OpenForm(EventData e)
    {
        _outro.Play();

        return true;
    }

    public override void ReInit()
    {
        base.ReInit();
    }
}
