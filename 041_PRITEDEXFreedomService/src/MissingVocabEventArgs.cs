/*
 * Event data naming a vocabulary key and the language it belongs to.
 */
using System;
using PRITEDEX.Freedom.Domain;

namespace PRITEDEX.Freedom.Service
{
    public class MissingVocabEventArgs : EventArgs
    {
        public LanguageCode Language { get; internal set; }

        public String Key { get; internal set; }
    }
}
