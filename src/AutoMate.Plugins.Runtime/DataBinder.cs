namespace AutoMate.Plugins
{
  /// <summary>
  /// Gives the parameters of a step, evaluated through the context that runs it
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class DataBinder : IDataBinder
  {
    private AmlParam mParam;
    private IRuntimeContext mContext;

    public DataBinder(AmlParam p, IRuntimeContext context)
    {
      mParam = p;
      mContext = context;
    }

    public string GetString(string name)
    {
      return mContext.Evaluate(mParam.GetString(name));
    }
  }
}
