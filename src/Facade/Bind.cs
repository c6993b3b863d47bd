namespace CalmeVik.BRIMETEC.Facade
{
    /// <summary>
    /// 下拉框项: a code and the name that the combo box shows.
    /// </summary>
    public class Bind
    {
        public Bind(string code, string name)
        {
            Code = code;
            Name = name;
        }

        public string Code { get; private set; }
        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
