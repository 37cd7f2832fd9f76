/*
 * Three language choices whose member names double as stored Code strings.
 */
namespace Service.Language
{
    public enum Iso639languages
    {
        en_us = 0,
        fr_fr = 1,
        es_es = 2,
    }
}
