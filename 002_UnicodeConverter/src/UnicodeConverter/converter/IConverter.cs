// The converter interface of the Reverie Unity8bitConverter SDK (its file is not in the first commit): what UnicodeConverter implements.
namespace Unity8bitConverter.common
{
    public interface IConverter
    {
        void Initialize();

        string Convert(string given, int Lang);
    }
}
