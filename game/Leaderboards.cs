/*
 * Fills up to ten name and score text rows from a Facebook leaderboard list. Start subscribes
 * OnLeaderboards to FacebookMgr.Leaderboards, requests scores, hides every row and shows a waiting
 * message in the first row; OnDisable unsubscribes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class Leaderboards : MonoBehaviour {
	public TextMesh[] users;
	public TextMesh[] points;

	private void OnLeaderboards(List<StringPair> l) {
	    // Values are parsed as integers for sorting, so the highest score fills row 0; a
	    // non-numeric value makes int.Parse throw.
	    var leaderboards = l.OrderByDescending(q => int.Parse(q.Value));
        Debug.Log("laduje LB");
		for(int i = 0; i < l.Count(); ++i) {
			var item = leaderboards.ElementAt(i);
			users[i].text = item.Key;
			points[i].text = item.Value;
            users[i].renderer.enabled = true;
            points[i].renderer.enabled = true;
		}
        // Rows past the list length are hidden, so with three entries rows 3 to 9 are turned off.
        for (int i = l.Count(); i < 10; ++i) {
            users[i].renderer.enabled = false;
            points[i].renderer.enabled = false;
        }
    }

    void Start() {
        FacebookMgr.Leaderboards += OnLeaderboards;
        FacebookMgr.GetScore();
        for (int i = 0; i < 10; ++i)
        {
            users[i].renderer.enabled = false;
            points[i].renderer.enabled = false;
        }
        users[0].text = "Waiting for Facebook...";
        users[0].renderer.enabled = true;
	}

    void OnDisable()
    {
        FacebookMgr.Leaderboards -= OnLeaderboards;
    }
}
