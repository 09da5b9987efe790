using System;

/*
 * byte tripel for simple class use no extra lib needed of XNA though RGB similarity
 * save bandwith by using  bytes instead of integer and give closest resolution at a low-cost!
 */
struct Rgb
{
    public readonly byte Red, Green, Blue;

	public Rgb(byte r, byte g, byte b) {
		this.Red = r;
		this.Green = g;
		this.Blue = b;
	}

    public readonly static Rgb Black = new Rgb(0, 0, 0);

    public override bool Equals(object obj)
    {
        if (obj is Rgb)
        {
            Rgb other = (Rgb)obj;
            return this.Red == other.Red && this.Green == other.Green && this.Blue == other.Blue;
        }
        return base.Equals(obj);
    }

    public static bool operator ==(Rgb a, Rgb b)
    {
        return a.Red == b.Red && a.Green == b.Green && a.Blue == b.Blue;
    }

    public static bool operator !=(Rgb a, Rgb b)
    {
        return a.Red != b.Red || a.Green != b.Green || a.Blue != b.Blue;
    }

    public static Rgb operator +(Rgb a, Rgb b)
    {
        return new Rgb((byte)(a.Red + b.Red), (byte)(a.Green + b.Green), (byte)(a.Blue + b.Blue));
    }

    public override int GetHashCode() {
        return (int)(this.Red ^ this.Green ^ this.Blue);
    }

    public override string ToString()
    {
		return "r= " + Red + ", g= "+Green+", b= "+Blue;
    }
}
