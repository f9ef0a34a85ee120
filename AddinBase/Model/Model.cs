namespace AddinBase.Model
{
    /// <summary>
    /// Shared model types that IModelMaker returns, each wrapping a host CAD object.
    /// </summary>
    public class Part<T>
    {
    }

    public class Occurrence<T>
    {
    }

    public class Mate<T>
    {
    }

    public class SubAssembly<T>
    {
    }
}
