using UnityEngine;

// Card faces: "A","2".."10","J","Q","K" (AppConfig.CardValue) and the joker "JO"; colours 0..3 (suits).
public class CardOperations {
	const int RANKS = 13;

	int Rank(string face) {
		for (int i = 0; i < RANKS; i++) {
			if (AppConfig.Instance.CardValue(i) == face) return i;
		}
		return -1;
	}

	// one rank up or down, K and A next to each other; the joker matches all
	public bool CompareCards(string a, string b) {
		if (a == "JO" || b == "JO") return true;
		int i = Rank(a), j = Rank(b);
		if (i < 0 || j < 0) return false;
		int d = Mathf.Abs(i - j);
		return d == 1 || d == RANKS - 1;
	}

	public string[] generateRandomFaces(int n, bool with_jokers = false) {
		string[] faces = new string[n];
		for (int i = 0; i < n; i++) {
			int r = Random.Range(0, with_jokers ? RANKS + 1 : RANKS);
			faces[i] = r == RANKS ? "JO" : AppConfig.Instance.CardValue(r);
		}
		return faces;
	}

	public int[] generateRandomColors(int n) {
		int[] colors = new int[n];
		for (int i = 0; i < n; i++) {
			colors[i] = Random.Range(0, 4);
		}
		return colors;
	}
}
