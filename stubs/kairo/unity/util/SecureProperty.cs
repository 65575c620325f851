// Stand-in for the kairo framework's SecureProperty: a save block of nested blocks, ints, longs, strings and byte arrays.
using java.io;

namespace kairo.unity.util
{
	public class SecureProperty
	{
		public SecureProperty[] props;
		public SecureInt[] ints;
		public SecureLong[] lngs;
		public SecureString[] strs;
		public byte[][] bins;

		// Starts from the defaults (copied).
		public SecureProperty(SecureProperty[] props, int[] ints, long[] lngs, string[] strs, byte[][] bins)
		{
			this.props = new SecureProperty[props.Length];
			for (int i = 0; i < props.Length; i++) this.props[i] = props[i] == null ? null : props[i].Copy();
			this.ints = new SecureInt[ints.Length];
			for (int i = 0; i < ints.Length; i++) this.ints[i] = ints[i];
			this.lngs = new SecureLong[lngs.Length];
			for (int i = 0; i < lngs.Length; i++) this.lngs[i] = lngs[i];
			this.strs = new SecureString[strs.Length];
			for (int i = 0; i < strs.Length; i++) this.strs[i] = strs[i];
			this.bins = new byte[bins.Length][];
			for (int i = 0; i < bins.Length; i++) this.bins[i] = bins[i] == null ? null : (byte[])bins[i].Clone();
		}

		// Reads what ToByteArray wrote. Entries past the defaults' sizes are skipped; missing ones keep their defaults.
		// Data that is not a save block throws.
		public void Load(byte[] data)
		{
			ByteArrayInputStream s = new ByteArrayInputStream(data);
			if (StreamUtil.ReadInt(s) != MAGIC) throw new System.FormatException("not a SecureProperty");
			int n = StreamUtil.ReadInt(s);
			for (int i = 0; i < n; i++)
			{
				byte[] b = StreamUtil.Read(s, true);
				if (i < props.Length && props[i] != null) props[i].Load(b);
			}
			n = StreamUtil.ReadInt(s);
			for (int i = 0; i < n; i++)
			{
				int v = StreamUtil.ReadInt(s);
				if (i < ints.Length) ints[i] = v;
			}
			n = StreamUtil.ReadInt(s);
			for (int i = 0; i < n; i++)
			{
				long v = StreamUtil.ReadLong(s);
				if (i < lngs.Length) lngs[i] = v;
			}
			n = StreamUtil.ReadInt(s);
			for (int i = 0; i < n; i++)
			{
				string v = StreamUtil.ReadBoolean(s) ? StreamUtil.ReadString(s) : null;
				if (i < strs.Length) strs[i] = v;
			}
			n = StreamUtil.ReadInt(s);
			for (int i = 0; i < n; i++)
			{
				byte[] v = StreamUtil.Read(s, true);
				if (i < bins.Length) bins[i] = v;
			}
			s.Close();
		}

		public byte[] ToByteArray()
		{
			ByteArrayOutputStream s = new ByteArrayOutputStream();
			StreamUtil.WriteInt(s, MAGIC);
			StreamUtil.WriteInt(s, props.Length);
			foreach (SecureProperty p in props) StreamUtil.Write(s, p == null ? null : p.ToByteArray(), true);
			StreamUtil.WriteInt(s, ints.Length);
			foreach (SecureInt v in ints) StreamUtil.WriteInt(s, v == null ? 0 : v.Get());
			StreamUtil.WriteInt(s, lngs.Length);
			foreach (SecureLong v in lngs) StreamUtil.WriteLong(s, v == null ? 0 : v.Get());
			StreamUtil.WriteInt(s, strs.Length);
			foreach (SecureString v in strs)
			{
				StreamUtil.WriteBoolean(s, v != null);
				if (v != null) StreamUtil.WriteString(s, v.Get());
			}
			StreamUtil.WriteInt(s, bins.Length);
			foreach (byte[] v in bins) StreamUtil.Write(s, v, true);
			byte[] data = s.ToByteArray();
			s.Close();
			return data;
		}

		private SecureProperty Copy()
		{
			SecureProperty c = (SecureProperty)MemberwiseClone();
			c.props = new SecureProperty[props.Length];
			for (int i = 0; i < props.Length; i++) c.props[i] = props[i] == null ? null : props[i].Copy();
			c.ints = (SecureInt[])ints.Clone();
			c.lngs = (SecureLong[])lngs.Clone();
			c.strs = (SecureString[])strs.Clone();
			c.bins = new byte[bins.Length][];
			for (int i = 0; i < bins.Length; i++) c.bins[i] = bins[i] == null ? null : (byte[])bins[i].Clone();
			return c;
		}

		private const int MAGIC = 0x53505231;	// "SPR1"
	}
}
