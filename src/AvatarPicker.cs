/*
 * Drives a two-image carousel for choosing an avatar index. ResetPicker must run first: it builds
 * AvatarsList with the default index at position 0, followed by all other sprite indices in random
 * order, and shows the first entry. The left and right handlers step through that list with
 * wraparound. Each step slides the old sprite out on ImageB and the new one in on ImageA, and
 * _canSlide blocks clicks until the slide ends. GetAvatarId maps the current position back to a
 * sprite index.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class AvatarPicker : MonoBehaviour
{
    private const float SLIDE_SPEED = 0.2f;
    private const int DEFAULT_AVATAR = 4;

    public float AvatarSize;
    private int _avatarId;

    public Image ImageA;
    public Image ImageB;

    private bool _canSlide;
    public List<Sprite> Sprites;
    List<int> AvatarsList = new List<int>();

	public AvatarPicker(){} //provide explicit parameterless constructor
	
    public void ResetPicker()
    {
        // формируем лист аватаров, 0 элемент всегдадефолтный аватар
        AvatarsList.Clear();
        AvatarsList.Add(DEFAULT_AVATAR);
        List<int> fake = new List<int>();
        for (int i = 0, end = Sprites.Count; i < end; i++)
        {
            if(i != DEFAULT_AVATAR)
                fake.Add(i);
        }

        // Drawing a random element and removing it shuffles the rest: with 6 sprites, AvatarsList
        // becomes 4 followed by 0, 1, 2, 3 and 5 in some order.
        for (int i = 0, end = fake.Count; i < end; i++)
        {
            int number = Random.Range(0, fake.Count);
            AvatarsList.Add(fake[number]);
            fake.RemoveAt(number);
        }

        _avatarId = 0;
        // Cancelling running tweens drops their completion callbacks, which is why _canSlide is
        // set back to true at the end.
        LeanTween.cancel(ImageA.gameObject);
        LeanTween.cancel(ImageB.gameObject);
        ImageB.transform.localPosition = new Vector3(-AvatarSize, -AvatarSize, 0f);
        ImageA.transform.localPosition = Vector3.zero;
        ImageA.sprite = Sprites[AvatarsList[_avatarId]];
        _canSlide = true;
    }

    public void ToLeftOnClick()
    {
        if (!_canSlide)
            return;

        _canSlide = false;

        _avatarId--;
        if (_avatarId < 0)
            _avatarId = AvatarsList.Count - 1;

        // ImageB takes over the visible sprite at the centre while ImageA brings the new one in
        // from the right.
        ImageB.sprite = ImageA.sprite;
        ImageB.transform.localPosition = Vector3.zero;

        ImageA.sprite = Sprites[AvatarsList[_avatarId]];
        ImageA.transform.localPosition = new Vector3(AvatarSize, 0f, 0f);

        LeanTween.moveLocalX(ImageA.gameObject, 0f, SLIDE_SPEED);
        LeanTween.moveLocalX(ImageB.gameObject, -AvatarSize, SLIDE_SPEED)
            .setOnComplete(()=> { _canSlide = true; });
    }

    public void ToRightOnClick()
    {
        if (!_canSlide)
            return;

        _canSlide = false;

        _avatarId++;
        if (_avatarId >= AvatarsList.Count)
            _avatarId = 0;

        ImageB.sprite = ImageA.sprite;
        ImageB.transform.localPosition = Vector3.zero;

        ImageA.sprite = Sprites[AvatarsList[_avatarId]];
        ImageA.transform.localPosition = new Vector3(-AvatarSize, 0f, 0f);

        LeanTween.moveLocalX(ImageA.gameObject, 0f, SLIDE_SPEED);
        LeanTween.moveLocalX(ImageB.gameObject, AvatarSize, SLIDE_SPEED)
            .setOnComplete(() => { _canSlide = true; });
    }

    public int GetAvatarId()
    {
        return AvatarsList[_avatarId];
    }
}
