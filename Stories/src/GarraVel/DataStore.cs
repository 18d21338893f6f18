/*
 * Provides key-value stores that share the IDataStore interface: one backed by Unity PlayerPrefs,
 * one by an in-memory dictionary, and three that wrap another IDataStore. Wrappers can be stacked,
 * so a call passes from the outermost wrapper down to PlayerPrefs or the dictionary, with keys and
 * values rewritten on the way. ObscuredDataStore scrambles keys and values into Base64 text,
 * PrefixedDataStore puts a fixed prefix before keys, and ProxyDataStore forwards to a store that
 * can be swapped at runtime. Each wrapper re-raises its inner store's onRequireReload, so
 * subscribers at the top hear reloads signalled at the bottom.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GarraVel
{
	/// <summary>
	/// Wraps a store so that keys and values are stored as scrambled Base64 text. Every typed value
	/// goes through SetString and GetString, so the inner store only ever holds strings and the
	/// typed getters parse them back with DataUtils.
	/// </summary>
	public class ObscuredDataStore : IDataStore
	{
		/// <summary>
		/// H1A and H1B seed the generator for keys; H2A and H2B seed it for values. Because the
		/// pairs differ, the same text stored as a key and as a value encodes to different output.
		/// </summary>
		private readonly byte H1A;

		private readonly byte H1B;

		private readonly byte H2A;

		private readonly byte H2B;

		/// <summary>
		/// Rotation amounts, taken in turn by byte position and wrapping around its length; the
		/// constructor requires at least one byte.
		/// </summary>
		private readonly byte[] HDATA;

		private readonly IDataStore store;

		/// <summary>
		/// One generator shared by EK and DK, seeded again at the start of each call.
		/// </summary>
		private readonly global::GarraVel.PseudoRandomNumberGenerators.FastRandomByte random = new global::GarraVel.PseudoRandomNumberGenerators.FastRandomByte();

		public event Action onRequireReload;

		public ObscuredDataStore(IDataStore targetStore, string secret, byte[] entropy)
		{
			if (targetStore == null)
			{
				throw new ArgumentNullException("targetStore");
			}
			if (string.IsNullOrEmpty(secret))
			{
				throw new ArgumentException("null or empty", "secret");
			}
			if (entropy == null || entropy.Length < 1)
			{
				throw new ArgumentException("null or empty", "entropy");
			}
			// The four bytes of the secret's hash become the two seed pairs. For a hash of
			// 0x11223344 this gives H1A=0x44, H1B=0x33, H2A=0x22 and H2B=0x11.
			int num = global::HashAlgorithms.GetHashCode(secret);
			H1A = (byte)(num >> 0 & 255);
			H1B = (byte)(num >> 8 & 255);
			H2A = (byte)(num >> 16 & 255);
			H2B = (byte)(num >> 24 & 255);
			HDATA = entropy;
			store = targetStore;
			// Subscribed here so reload signals from the wrapped store reach this store's own
			// subscribers.
			targetStore.onRequireReload += OnRequireReload;
		}

		public void Synchronize()
		{
			store.Synchronize();
		}

		public bool HasKey(string key)
		{
			return store.HasKey(EKKey(key));
		}

		public void DeleteKey(string key)
		{
			store.DeleteKey(EKKey(key));
		}

		/// <summary>
		/// The single-argument inner GetString is used, and an empty or null stored value returns
		/// defaultValue. Only a non-empty value is decoded back to the original text.
		/// </summary>
		public string GetString(string key, string defaultValue)
		{
			string @string = store.GetString(EKKey(key));
			if (!string.IsNullOrEmpty(@string))
			{
				return DKValue(@string);
			}
			return defaultValue;
		}

		public void SetString(string key, string value)
		{
			store.SetString(EKKey(key), EKValue(value));
		}

		public bool GetBool(string key, bool defaultValue)
		{
			return global::GarraVel.DataUtils.SafeToBoolean(GetString(key, null), defaultValue);
		}

		public void SetBool(string key, bool value)
		{
			// Booleans are stored as the text "true" or "false" and parsed back by SafeToBoolean.
			SetString(key, value ? "true" : "false");
		}

		public int GetInt(string key, int defaultValue)
		{
			return global::GarraVel.DataUtils.SafeToInt(GetString(key, null), defaultValue);
		}

		public void SetInt(string key, int value)
		{
			SetString(key, Convert.ToString(value));
		}

		public long GetLong(string key, long defaultValue)
		{
			return global::GarraVel.DataUtils.SafeToLong(GetString(key, null), defaultValue);
		}

		public void SetLong(string key, long value)
		{
			SetString(key, Convert.ToString(value));
		}

		public float GetFloat(string key, float defaultValue)
		{
			return global::GarraVel.DataUtils.SafeToFloat(GetString(key, null), defaultValue);
		}

		public void SetFloat(string key, float value)
		{
			SetString(key, Convert.ToString(value));
		}

		public double GetDouble(string key, double defaultValue)
		{
			string @string = GetString(key, null);
			double num = global::GarraVel.DataUtils.SafeToDouble(@string, defaultValue);
			return num;
		}

		public void SetDouble(string key, double value)
		{
			SetString(key, Convert.ToString(value));
		}

		public bool IsReadOnly
		{
			get
			{
				return store.IsReadOnly;
			}
		}

		private void OnRequireReload()
		{
			if (this.onRequireReload != null)
			{
				this.onRequireReload();
			}
		}

		private string EKKey(string value)
		{
			return EK(value, H1A, H1B);
		}

		private string DKKey(string value)
		{
			return DK(value, H1A, H1B);
		}

		private string EKValue(string value)
		{
			return EK(value, H2A, H2B);
		}

		private string DKValue(string value)
		{
			return DK(value, H2A, H2B);
		}

		/// <summary>
		/// Encodes UTF-8 bytes one at a time and returns Base64. Each byte is rotated right by
		/// HDATA[i], XORed with the first generator byte, rotated right by HDATA[i+1] and XORed
		/// with the second. For example, with a three-byte HDATA, position 2 uses HDATA[2] then
		/// HDATA[0]. Null or empty input is returned as it is, so an empty key reaches the inner
		/// store unchanged.
		/// </summary>
		private string EK(string value, byte ha, byte hb)
		{
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}
			// The seed depends only on the pair passed in, so each call draws its sequence from
			// the same starting seed for keys or for values.
			global::GarraVel.PseudoRandomNumberGenerators.FastRandomByte fastRandomByte = random;
			fastRandomByte.SetSeed(ha, hb);
			byte[] bytes = global::System.Text.Encoding.UTF8.GetBytes(value);
			int num = bytes.Length;
			for (int i = 0; i < num; i++)
			{
				byte b = bytes[i];
				byte next = fastRandomByte.GetNext();
				byte next2 = fastRandomByte.GetNext();
				byte b2 = HDATA[i % HDATA.Length];
				byte b3 = HDATA[(i + 1) % HDATA.Length];
				b = MathUtils.ROR(b, b2);
				b = (byte)(b ^ next);
				b = MathUtils.ROR(b, b3);
				b = (byte)(b ^ next2);
				bytes[i] = b;
			}
			return Convert.ToBase64String(bytes);
		}

		/// <summary>
		/// Undoes EK on Base64 input. It draws the same two generator bytes per position and
		/// applies the steps in reverse order: XOR with the second byte, rotate left by HDATA[i+1],
		/// XOR with the first byte, rotate left by HDATA[i]. Both generator bytes must be drawn
		/// before either is used, so the sequence stays aligned with EK.
		/// </summary>
		private string DK(string value, byte ha, byte hb)
		{
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}
			global::GarraVel.PseudoRandomNumberGenerators.FastRandomByte fastRandomByte = random;
			fastRandomByte.SetSeed(ha, hb);
			byte[] array = Convert.FromBase64String(value);
			int num = array.Length;
			for (int i = 0; i < num; i++)
			{
				byte b = array[i];
				byte next = fastRandomByte.GetNext();
				byte next2 = fastRandomByte.GetNext();
				byte b2 = HDATA[i % HDATA.Length];
				byte b3 = HDATA[(i + 1) % HDATA.Length];
				b = (byte)(b ^ next2);
				b = MathUtils.ROL(b, b3);
				b = (byte)(b ^ next);
				b = MathUtils.ROL(b, b2);
				array[i] = b;
			}
			return global::System.Text.Encoding.UTF8.GetString(array);
		}
	}

	/// <summary>
	/// Stores values directly in Unity PlayerPrefs. Types that PlayerPrefs lacks are kept as
	/// strings.
	/// </summary>
	public class PlayerPrefsDataStore : IDataStore
	{
		public event Action onRequireReload;

		/// <summary>
		/// Raises onRequireReload for subscribers, including wrapping stores that forward it.
		/// </summary>
		public void NotifyRequireReload()
		{
			if (this.onRequireReload != null)
			{
				this.onRequireReload();
			}
		}

		public void Synchronize()
		{
			// Writes pending PlayerPrefs changes to disk.
			global::UnityEngine.PlayerPrefs.Save();
		}

		public bool HasKey(string key)
		{
			return global::UnityEngine.PlayerPrefs.HasKey(key);
		}

		public void DeleteKey(string key)
		{
			global::UnityEngine.PlayerPrefs.DeleteKey(key);
		}

		public string GetString(string key, string defaultValue)
		{
			return global::UnityEngine.PlayerPrefs.GetString(key, defaultValue);
		}

		public void SetString(string key, string value)
		{
			global::UnityEngine.PlayerPrefs.SetString(key, value);
		}

		public bool GetBool(string key, bool defaultValue)
		{
			// The HasKey check is needed because GetInt with a default of 0 would make a missing
			// key read as false, whatever defaultValue is.
			if (!global::UnityEngine.PlayerPrefs.HasKey(key))
			{
				return defaultValue;
			}
			return global::UnityEngine.PlayerPrefs.GetInt(key, 0) != 0;
		}

		public void SetBool(string key, bool value)
		{
			// Booleans are stored as the int 1 or 0; any nonzero int reads back as true.
			global::UnityEngine.PlayerPrefs.SetInt(key, value ? 1 : 0);
		}

		public int GetInt(string key, int defaultValue)
		{
			return global::UnityEngine.PlayerPrefs.GetInt(key, defaultValue);
		}

		public void SetInt(string key, int value)
		{
			global::UnityEngine.PlayerPrefs.SetInt(key, value);
		}

		public long GetLong(string key, long defaultValue)
		{
			// Longs are stored as text. The raw text, which may be empty for a missing key, is
			// handed to SafeToLong together with the default.
			string @string = global::UnityEngine.PlayerPrefs.GetString(key);
			return global::GarraVel.DataUtils.SafeToLong(@string, defaultValue);
		}

		public void SetLong(string key, long value)
		{
			global::UnityEngine.PlayerPrefs.SetString(key, value.ToString());
		}

		public float GetFloat(string key, float defaultValue)
		{
			return global::UnityEngine.PlayerPrefs.GetFloat(key, defaultValue);
		}

		public void SetFloat(string key, float value)
		{
			global::UnityEngine.PlayerPrefs.SetFloat(key, value);
		}

		public double GetDouble(string key, double defaultValue)
		{
			string @string = global::UnityEngine.PlayerPrefs.GetString(key);
			return global::GarraVel.DataUtils.SafeToDouble(@string, defaultValue);
		}

		public void SetDouble(string key, double value)
		{
			// Doubles are written with PreciseToString and read back through SafeToDouble in
			// GetDouble.
			global::UnityEngine.PlayerPrefs.SetString(key, global::GarraVel.TextUtils.PreciseToString(value));
		}

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}
	}

	/// <summary>
	/// Places every key under a fixed prefix in the wrapped store, so several users can share one
	/// store without their keys colliding. Values pass through with their types intact.
	/// </summary>
	public class PrefixedDataStore : IDataStore
	{
		/// <summary>
		/// Maps each caller key to its prefixed form so the concatenation is done once per distinct
		/// key. The cache grows with every new key and shrinks only through DeleteKey.
		/// </summary>
		private readonly Dictionary<string, string> keyCache = new Dictionary<string, string>();

		private IDataStore store;

		private string prefix;

		public event Action onRequireReload;

		public PrefixedDataStore(IDataStore targetStore, string prefix)
		{
			if (targetStore == null)
			{
				throw new ArgumentNullException("targetStore");
			}
			if (string.IsNullOrEmpty(prefix))
			{
				// An empty prefix is rejected too, even though the exception type names only null.
				throw new ArgumentNullException("prefix");
			}
			store = targetStore;
			this.prefix = prefix;
			targetStore.onRequireReload += OnRequireReload;
		}

		public void Synchronize()
		{
			store.Synchronize();
		}

		public bool HasKey(string key)
		{
			return store.HasKey(this.GetKey(key));
		}

		public void DeleteKey(string key)
		{
			store.DeleteKey(this.GetKey(key));
			// Also drops the cached prefixed key, so keys that were deleted do not stay cached.
			keyCache.Remove(key);
		}

		public string GetString(string key, string defaultValue)
		{
			return store.GetString(this.GetKey(key), defaultValue);
		}

		public void SetString(string key, string value)
		{
			store.SetString(this.GetKey(key), value);
		}

		public bool GetBool(string key, bool defaultValue)
		{
			return store.GetBool(this.GetKey(key), defaultValue);
		}

		public void SetBool(string key, bool value)
		{
			store.SetBool(this.GetKey(key), value);
		}

		public int GetInt(string key, int defaultValue)
		{
			return store.GetInt(this.GetKey(key), defaultValue);
		}

		public void SetInt(string key, int value)
		{
			store.SetInt(this.GetKey(key), value);
		}

		public long GetLong(string key, long defaultValue)
		{
			return store.GetLong(this.GetKey(key), defaultValue);
		}

		public void SetLong(string key, long value)
		{
			store.SetLong(this.GetKey(key), value);
		}

		public float GetFloat(string key, float defaultValue)
		{
			return store.GetFloat(this.GetKey(key), defaultValue);
		}

		public void SetFloat(string key, float value)
		{
			store.SetFloat(this.GetKey(key), value);
		}

		public double GetDouble(string key, double defaultValue)
		{
			return store.GetDouble(this.GetKey(key), defaultValue);
		}

		public void SetDouble(string key, double value)
		{
			store.SetDouble(this.GetKey(key), value);
		}

		public bool IsReadOnly
		{
			get
			{
				return store.IsReadOnly;
			}
		}

		private void OnRequireReload()
		{
			if (this.onRequireReload != null)
			{
				this.onRequireReload();
			}
		}

		/// <summary>
		/// With prefix "p1." the key "score" becomes "p1.score". A null key throws from the
		/// Dictionary lookup before the inner store is reached.
		/// </summary>
		private string GetKey(string key)
		{
			string value;
			if (this.keyCache.TryGetValue(key, out value))
			{
				return value;
			}
			value = this.prefix + key;
			this.keyCache[key] = value;
			return value;
		}
	}

	/// <summary>
	/// Forwards every call to a store that can be replaced at runtime. dataStore must be set before
	/// any other member is used, or the call dereferences null.
	/// </summary>
	public class ProxyDataStore : IDataStore
	{
		private IDataStore _dataStore;

		public event Action onRequireReload;

		public IDataStore dataStore
		{
			get
			{
				return _dataStore;
			}
			set
			{
				// Returning early on the same instance avoids subscribing to its event a second
				// time.
				if (_dataStore == value)
				{
					return;
				}
				if (_dataStore != null)
				{
					// The handler moves from the old store to the new one, so only the current
					// store's reload signals are forwarded.
					_dataStore.onRequireReload -= OnRequireReload;
				}
				_dataStore = value;
				if (_dataStore != null)
				{
					_dataStore.onRequireReload += OnRequireReload;
				}
			}
		}

		public void Synchronize()
		{
			_dataStore.Synchronize();
		}

		public bool HasKey(string key)
		{
			return _dataStore.HasKey(key);
		}

		public void DeleteKey(string key)
		{
			_dataStore.DeleteKey(key);
		}

		public string GetString(string key, string defaultValue)
		{
			return _dataStore.GetString(key, defaultValue);
		}

		public void SetString(string key, string value)
		{
			_dataStore.SetString(key, value);
		}

		public bool GetBool(string key, bool defaultValue)
		{
			return _dataStore.GetBool(key, defaultValue);
		}

		public void SetBool(string key, bool value)
		{
			_dataStore.SetBool(key, value);
		}

		public int GetInt(string key, int defaultValue)
		{
			return _dataStore.GetInt(key, defaultValue);
		}

		public void SetInt(string key, int value)
		{
			_dataStore.SetInt(key, value);
		}

		public long GetLong(string key, long defaultValue)
		{
			return _dataStore.GetLong(key, defaultValue);
		}

		public void SetLong(string key, long value)
		{
			_dataStore.SetLong(key, value);
		}

		public float GetFloat(string key, float defaultValue)
		{
			return _dataStore.GetFloat(key, defaultValue);
		}

		public void SetFloat(string key, float value)
		{
			_dataStore.SetFloat(key, value);
		}

		public double GetDouble(string key, double defaultValue)
		{
			return _dataStore.GetDouble(key, defaultValue);
		}

		public void SetDouble(string key, double value)
		{
			_dataStore.SetDouble(key, value);
		}

		public bool IsReadOnly
		{
			get
			{
				return _dataStore.IsReadOnly;
			}
		}

		private void OnRequireReload()
		{
			if (this.onRequireReload != null)
			{
				this.onRequireReload();
			}
		}
	}

	/// <summary>
	/// Keeps values in a dictionary as typed objects without persisting them. The typed getters
	/// convert through DataUtils and fall back to the default.
	/// </summary>
	public class RAMDataStore : IDataStore, IObjectStore
	{
		/// <summary>
		/// When a dictionary is passed in, the caller's own instance is used, so changes made
		/// outside this store are seen here.
		/// </summary>
		public readonly Dictionary<string, object> dict;

		public event Action onRequireReload;

		public RAMDataStore()
			: this(new Dictionary<string, object>())
		{
		}

		public RAMDataStore(Dictionary<string, object> store)
		{
			if (store == null)
			{
				throw new ArgumentNullException("store");
			}
			dict = store;
		}

		public RAMDataStore(Dictionary<string, object> store, out Action onStoreRequireReload)
			: this(store)
		{
			// Hands the private raise method to the creator, so the owner of the dictionary can
			// signal subscribers that the data changed.
			onStoreRequireReload = OnRequireReload;
		}

		public void Synchronize()
		{
		}

		public bool HasKey(string key)
		{
			return dict.ContainsKey(key);
		}

		public void DeleteKey(string key)
		{
			dict.Remove(key);
		}

		public string GetString(string key, string defaultValue)
		{
			return DataUtils.SafeGetString(dict, key, defaultValue);
		}

		public void SetString(string key, string value)
		{
			dict[key] = value;
		}

		public bool GetBool(string key, bool defaultValue)
		{
			return DataUtils.SafeGetBoolean(dict, key, defaultValue);
		}

		public void SetBool(string key, bool value)
		{
			dict[key] = value;
		}

		public int GetInt(string key, int defaultValue)
		{
			return DataUtils.SafeGetInt(dict, key, defaultValue);
		}

		public void SetInt(string key, int value)
		{
			dict[key] = value;
		}

		public long GetLong(string key, long defaultValue)
		{
			return DataUtils.SafeGetLong(dict, key, defaultValue);
		}

		public void SetLong(string key, long value)
		{
			dict[key] = value;
		}

		public float GetFloat(string key, float defaultValue)
		{
			return DataUtils.SafeGetFloat(dict, key, defaultValue);
		}

		public void SetFloat(string key, float value)
		{
			dict[key] = value;
		}

		public double GetDouble(string key, double defaultValue)
		{
			return DataUtils.SafeGetDouble(dict, key, defaultValue);
		}

		public void SetDouble(string key, double value)
		{
			dict[key] = value;
		}

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Returns the stored object as it is, even a stored null, and falls back to defaultValue
		/// only when the key is absent.
		/// </summary>
		public object GetObject(string key, object defaultValue)
		{
			object value;
			if (dict.TryGetValue(key, out value))
			{
				return value;
			}
			return defaultValue;
		}

		public void SetObject(string key, object value)
		{
			dict[key] = value;
		}

		private void OnRequireReload()
		{
			if (this.onRequireReload != null)
			{
				this.onRequireReload();
			}
		}
	}
}
