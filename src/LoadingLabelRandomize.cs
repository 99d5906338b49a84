using UnityEngine;
using System.Collections.Generic;

public class LoadingLabelRandomize : MonoBehaviour 
{ 
	public UILabel LoadingLabel;

    public List<string> LoadingSynonyms = new List<string>();
	// Use this for initialization
	void Awake() 
    {
        //Intialize the list
        //do it in awake so we dont have to access duing play, but so we can do this on start, in case it ever changes via random load screen images, etc, etc.
        LoadingSynonyms.Clear();
        // Listed twice so the plain text comes up twice as often.
        LoadingSynonyms.Add("Loading...");
        LoadingSynonyms.Add("Loading...");
        LoadingSynonyms.Add("Loadificating...");
        LoadingSynonyms.Add("Swinging Swords...");
        LoadingSynonyms.Add("Procrastinating...");
        LoadingSynonyms.Add("Pausing for Effect...");
        LoadingSynonyms.Add("Remaining Calm...");
        LoadingSynonyms.Add("Testing Your Patience...");
        LoadingSynonyms.Add("Displaying Arbitrary Words...");
        LoadingSynonyms.Add("Forcing You To Read...");
        LoadingSynonyms.Add("Stalling for Time... ");
        LoadingSynonyms.Add("Succumbing to Darkness...");
        LoadingSynonyms.Add("Moment of Silence...");
        LoadingSynonyms.Add("Running Out of Ideas...");
        LoadingSynonyms.Add("Appreciating the Ellipsis...");
        LoadingSynonyms.Add("Taking You In...");
        LoadingSynonyms.Add("Generating Suspense...");
        LoadingSynonyms.Add("Living in the Moment...");
        LoadingSynonyms.Add("Implying That This Was Going to Be Longer...");
        LoadingSynonyms.Add("Failing to Form a Complete Sentence...");
        LoadingSynonyms.Add("Suggesting That You Floss...");
        LoadingSynonyms.Add("Subscribing to Lorlanix...");
        LoadingSynonyms.Add("Hoping You Like This Game...");
        LoadingSynonyms.Add("Acknowledging Alliteration...");
        LoadingSynonyms.Add("Reminding You That You Are Awesome...");
        LoadingSynonyms.Add("Blessing Your Face...");
        LoadingSynonyms.Add("Complimenting Your Nice Outfit...");
        LoadingSynonyms.Add("Giving You Confidence...");
        LoadingSynonyms.Add("High Fiving Your Soul...");
        LoadingSynonyms.Add("Flirting With Destiny...");
        LoadingSynonyms.Add("Utilizing Electricity...");
        LoadingSynonyms.Add("Summoning...");
        LoadingSynonyms.Add("Typing These Words...");
        LoadingSynonyms.Add("Delaying the Inevitable...");
        LoadingSynonyms.Add("Putting Up Safety Torches...");
    }

    //Refresh it and randomly pick a loading text.
    //OnEnable to do it as soon as we toggle the panel on, instead of waiting till next frame if we did it in Start.
    void OnEnable()
    {
        // Shuffling before a random pick does not change the odds, because each entry is equally
        // likely either way.
        ListExtentions.Shuffle(LoadingSynonyms);
        // The list is filled in Awake, so it is never empty here.
        LoadingLabel.text = LoadingSynonyms[UnityEngine.Random.Range(0, LoadingSynonyms.Count)];
    }
}
