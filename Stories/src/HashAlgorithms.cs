/// <summary>
/// Hashes by repeatedly multiplying by 31 and adding each character; null or empty gives 0.
/// </summary>
public static class HashAlgorithms {
	
	public static int GetHashCode(string value) {
		
		if (string.IsNullOrEmpty(value)) {
			return 0;
		}

		var hash = 0;

		for (int i = 0, count = value.Length; i < count; i++) {
			hash = (hash << 5) - hash + value[i];
		}

		return hash;
	}

}
