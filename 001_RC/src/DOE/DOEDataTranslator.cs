namespace DOE
{
    /// <summary>
    /// Hands its fields, in a fixed order, to a DOEDataProcessor (a writer or a reader).
    /// </summary>
    public interface DOEDataTranslator
    {
        void Translate(DOEDataProcessor p);
    }
}
