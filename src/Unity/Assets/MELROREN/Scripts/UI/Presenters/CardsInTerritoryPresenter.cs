/*
 * Rebuilds a set of world-map card views when a territory is chosen, with a timed transition
 * between the old and new sets. SetTerritory starts a coroutine that drives every current card's
 * out transition, destroys those cards, then, for any index other than zero, creates one card per
 * matching property and drives their in transition. The presenter list is the state these steps
 * share. A new call stops the running coroutine so two transitions never edit that list at once.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using MELROREN.Properties;

public class CardsInTerritoryPresenter : MonoBehaviour
{
    [SerializeField]
    private GameObject worldmapCardPrefab;

    [SerializeField]
    private GameObject cardsParent;

    [SerializeField]
    private GameObject textRoot;

    [SerializeField]
    private Button showAllButton;

    private List<MELROREN.UI.WorldmapCardPresenter> _cardPresenters = new List<MELROREN.UI.WorldmapCardPresenter>();
    private Coroutine _transitionRoutine;

    /// <summary>
    /// Any running transition is stopped first, so the new coroutine fades out whatever cards the
    /// half-finished one left behind.
    /// </summary>
    public void SetTerritory(int index, float transitionDuration)
    {
        if (_transitionRoutine != null)
        {
            StopCoroutine(_transitionRoutine);
        }

        _transitionRoutine = StartCoroutine(CoSetTerritory(index, transitionDuration));
    }

    private List<CardProperties> GetCards(int index)
    {
        List<CardProperties> properties = new List<CardProperties>();
        foreach (CardProperties card in CardProperties.AllCardProperties)
        {
            // UnlockTerritory counts from one while index counts from zero, so index 2 picks cards
            // whose UnlockTerritory is 3.
            if (card.UnlockTerritory - 1 == index)
            {
                properties.Add(card);
            }
        }

        // Lower rarity values come first. List.Sort is unstable, so cards of equal rarity have no
        // fixed order.
        properties.Sort((CardProperties x, CardProperties y) => { return x.Rarity.CompareTo(y.Rarity); });

        return properties;
    }

    private void AddCards(List<CardProperties> properties)
    {
        foreach (CardProperties property in properties)
        {
            GameObject cardObject = GameObject.Instantiate(worldmapCardPrefab);
            cardObject.transform.SetParent(cardsParent.transform, false);
            MELROREN.UI.WorldmapCardPresenter cPresenter = cardObject.GetComponent<MELROREN.UI.WorldmapCardPresenter>();
            cPresenter.SetCard(property);
            _cardPresenters.Add(cPresenter);
        }
    }

    private void RemoveCards()
    {
        for (int i = 0; i < _cardPresenters.Count; i++)
        {
            GameObject.Destroy(_cardPresenters[i].gameObject);
            // Decrementing i after RemoveAt keeps the loop at index 0, so each pass removes the
            // first element until the list is empty.
            _cardPresenters.RemoveAt(i--);
        }
    }

    private IEnumerator CoSetTerritory(int index, float transitionDuration)
    {
        // The duration is split evenly, so 1.0 gives 0.5 out and 0.5 in. realtimeSinceStartup
        // keeps timing independent of Time.timeScale.
        float outTransitionDuration = transitionDuration * 0.5f;
        float inTransitionDuration = transitionDuration * 0.5f;

        float startTime = Time.realtimeSinceStartup;
        float endTime = startTime + outTransitionDuration;
        float diff = endTime - startTime;

        showAllButton.interactable = false;
        while (Time.realtimeSinceStartup < endTime)
        {
            float currentDiff = Time.realtimeSinceStartup - startTime;
            for (int i = 0; i < _cardPresenters.Count; i++)
            {
                _cardPresenters[i].SetOutTransitionTime(currentDiff / diff);
            }
            yield return null;
        }
        // Frames rarely land exactly on endTime, so the loop can stop short of 1, and this sets
        // the final state. With a zero duration the loop never runs, so the ratio is never divided
        // by zero.
        for (int i = 0; i < _cardPresenters.Count; i++)
        {
            _cardPresenters[i].SetOutTransitionTime(1.0f);
        }

        RemoveCards();

        // Index zero adds no cards and hides the text and the show-all button, which stays
        // non-interactable from the start of the out phase.
        if (index != 0)
        {
            List<CardProperties> properties = GetCards(index);
            AddCards(properties);

            textRoot.SetActive(true);
            showAllButton.gameObject.SetActive(true);
            showAllButton.interactable = true;
        }
        else
        {
            textRoot.SetActive(false);
            showAllButton.gameObject.SetActive(false);
        }

        startTime = Time.realtimeSinceStartup;
        endTime = startTime + inTransitionDuration;
        diff = endTime - startTime;
        while (Time.realtimeSinceStartup < endTime)
        {
            float currentDiff = Time.realtimeSinceStartup - startTime;
            for (int i = 0; i < _cardPresenters.Count; i++)
            {
                _cardPresenters[i].SetInTransitionTime(currentDiff / diff);
            }
            yield return null;
        }
        for (int i = 0; i < _cardPresenters.Count; i++)
        {
            _cardPresenters[i].SetInTransitionTime(1.0f);
        }
    }
}
