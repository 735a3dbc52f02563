/*
 * Shows the reshuffle banner. Show starts a coroutine that runs the base show, waits 2 seconds and
 * hides the form again.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

//this class displaying reshuffle animation, when there nowhere to make a move anymore
public class ReshuffleAnimationController : BaseUIController
{
    public override bool OpenForm(EventData e)
    {
        TryRescale();
        return true;
    }

    private void Enable()
    {
    }

    private void Disable()
    {
    }

    public override void Show()
    {
        // Show returns right away. The actual base.Show call happens on the coroutine's first
        // step.
        StartCoroutine(AnimateReshuffleText());
    }

    private IEnumerator AnimateReshuffleText()
    {
        base.Show();
        yield return new WaitForSeconds(2f);
        
        this.Hide();
    }

	void Start ()
    {
        ReInit();
        // Starts hidden until the form is opened.
        this.gameObject.SetActive(false);
	}

    public override void ReInit()
    {
        base.ReInit();
    }
}
