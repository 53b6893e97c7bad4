/*
 * Shows one dialogue at a time in a shared text box. ShowDialogue plays a random text of a
 * condition line, and ShowStoryDialogue plays every text of a story line in sequence. Both run as
 * coroutines guarded by a single playing flag that DialogueQueue polls. Story lines must arrive in
 * storyOrder, counted from zero by nextStoryOrder. A played story line is added to the story
 * journal and the story book is refreshed when those are assigned. TryTriggerStoryFromItem maps
 * two item names to story events.
 */
using UnityEngine;
using TMPro;
using System.Collections;

public class DynamicDialogueManager : MonoBehaviour
{
    public static DynamicDialogueManager Instance;

    public GameObject dialogueUI;
    public TextMeshProUGUI dialogueText;

    public float minDisplayTime = 2.5f;
    private EmotionTextAnimator animator;

    private bool isDialoguePlaying = false;
    /// <summary>
    /// This is the next storyOrder that RunStoryDialogue accepts; it rises by one only after a
    /// story line finishes playing.
    /// </summary>
    private int nextStoryOrder = 0;

    [SerializeField] 
    private StoryJournal storyJournal;

    [SerializeField]
    private StoryBookUI storyBookUI;

    // Dans ton GameObject DynamicDialogueManager, crée un enfant "BackgroundDialogue" et assigne-le ici
    // Le GameObject doit être le FOND du dialogue (un rectangle ou image qui sert de backdrop)
    [SerializeField] private GameObject backgroundDialogue;

    void Awake()
    {
        if (dialogueText == null)
        {
            Debug.LogError("DialogueText n'est pas assigné dans DynamicDialogueManager !");
            return;
        }

        // Cacher le fond au démarrage
        if (backgroundDialogue != null)
            backgroundDialogue.SetActive(false);

        animator = dialogueText.GetComponent<EmotionTextAnimator>();
        if (animator == null)
        {
            Debug.LogWarning("EmotionTextAnimator non trouvé sur DialogueText. Les animations seront désactivées.");
        }

        // The first instance registers itself; any later copy destroys its whole GameObject.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public bool IsDialoguePlaying()
    {
        return isDialoguePlaying;
    }

    public void ShowDialogue(ConditionalDialogue dialogue, DialogueCondition condition)
    {
        // A call made while any dialogue plays is dropped, not queued.
        if (isDialoguePlaying) return;

        isDialoguePlaying = true;
        StartCoroutine(RunDialogue(dialogue, condition));
    }

    private IEnumerator RunDialogue(ConditionalDialogue dialogue, DialogueCondition condition)
    {
        dialogueUI.SetActive(true);

        // ← Afficher le fond en même temps que le texte
        if (backgroundDialogue != null)
            backgroundDialogue.SetActive(true);

        DialogueConditionLine line = dialogue.GetLine(condition);

        // Without a matching line nothing waits, so the box opens and closes in the same frame.
        if (line != null)
        {
            dialogueText.text = line.GetRandomText();

            DialogueEmotion emotion = line.emotion;

            if (animator != null)
                animator.Play(emotion, 0.3f);

            // With delayBeforeNext 2 and minDisplayTime 2.5, the text stays 4.5 s before the
            // fade-out starts, then 0.2 s more before the box hides.
            yield return new WaitForSeconds(line.delayBeforeNext + minDisplayTime);

            if (animator != null)
                animator.FadeOut(0.3f);

            yield return new WaitForSeconds(0.2f);
        }

        dialogueUI.SetActive(false);

        // ← Cacher le fond après le dialogue
        if (backgroundDialogue != null)
            backgroundDialogue.SetActive(false);

        isDialoguePlaying = false;
    }

    public void ShowStoryDialogue(ConditionalDialogue dialogue, StoryEvent storyEvent)
    {
        if (isDialoguePlaying) return;

        if (dialogue == null)
        {
            Debug.LogError("ShowStoryDialogue : dialogue est NULL.");
            return;
        }
        Debug.Log($"ShowStoryDialogue called with event: {storyEvent}");
        // StartCoroutine runs the coroutine up to its first yield at once, so the playing flag is
        // set before this call returns.
        StartCoroutine(RunStoryDialogue(dialogue, storyEvent));
    }

    private IEnumerator RunStoryDialogue(ConditionalDialogue dialogue, StoryEvent storyEvent)
    {
        if (dialogueUI == null || dialogueText == null)
        {
            Debug.LogError("Dialogue UI ou Dialogue Text non assigné.");
            yield break;
        }

        isDialoguePlaying = true;
        dialogueUI.SetActive(true);

        // ← Afficher le fond en même temps que le texte
        if (backgroundDialogue != null)
            backgroundDialogue.SetActive(true);

        StoryDialogueLine line = dialogue.GetStoryLine(storyEvent);

        // With nextStoryOrder 1, a line of storyOrder 2 is refused and the counter stays at 1, so
        // that event can play only after order 1 has played.
        if (line != null && line.storyOrder != nextStoryOrder)
        {
            Debug.LogWarning($"Story event {storyEvent} bloqué. Ordre attendu : {nextStoryOrder}, ordre reçu : {line.storyOrder}");
            dialogueUI.SetActive(false);
            if (backgroundDialogue != null)
                backgroundDialogue.SetActive(false);
            isDialoguePlaying = false;
            yield break;
        }

        if (line != null)
        {
            string[] texts = line.GetOrderedTexts();

            //DÉCLENCHE LA VOIX AVANT LE TEXTE
            AudioManager.Instance.voicelinesManager.PlayStoryVoiceline(storyEvent);

            // Each text shows for minDisplayTime and then fades for 0.2 s, so three texts at 2.5 s
            // take 8.1 s in all.
            foreach (string currentText in texts)
            {
                dialogueText.text = currentText;

                if (animator != null)
                    animator.Play(line.emotion, 0.4f);

                yield return new WaitForSeconds(minDisplayTime);

                if (animator != null)
                    animator.FadeOut(0.3f);

                yield return new WaitForSeconds(0.2f);
            }

            // Marking and counting happen only after every text has shown; a line refused by the
            // order check changes neither.
            line.hasPlayed = true;
            nextStoryOrder++;

            if (storyJournal != null)
            {
                storyJournal.AddStoryEvent(storyEvent);
            }

            if (storyBookUI != null)
            {
                storyBookUI.RefreshBook();
            }
        }
        else
        {
            Debug.LogWarning($"Aucune StoryDialogueLine trouvée pour l'event : {storyEvent}");
        }

        dialogueUI.SetActive(false);

        // ← Cacher le fond après le dialogue
        if (backgroundDialogue != null)
            backgroundDialogue.SetActive(false);

        isDialoguePlaying = false;
    }

    public void TryTriggerStoryFromItem(ItemData itemData, ConditionalDialogue dialogue)
    {
        if (itemData == null || dialogue == null) return;

        // Matches the item's nameItem exactly; any other name triggers nothing.
        switch (itemData.nameItem)
        {
            case "Radio":
                Debug.Log("Triggering story dialogue for picking up Radio");
                ShowStoryDialogue(dialogue, StoryEvent.PickUpRadio);
                break;

            case "GeneratorPart":
                ShowStoryDialogue(dialogue, StoryEvent.RepairedAntenna);
                // This is queued right after the call, whether or not the story dialogue started
                // or passed the order check.
                AudioManager.Instance.voicelinesManager.AddToQueue("VLItWorkBackToPlane");
                break;
        }
    }
}
