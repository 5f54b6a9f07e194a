namespace MELNEMEX.EditControl
{
    /// <summary>
    /// 需要列外添加的控件的添加方法
    /// </summary>
    /// <param name="entity">与当前控件类型的常规字段形成的实体类</param>
    public delegate void SaveDataHandler(object entity);
}
