/*
 * A data holder pairing a list of mob id strings with a description.
 */
using System.Collections.Generic;
public class SanHeoConfig
{
    public List<string> mob_ids { get; set; }

    public string description { get; set; }
}
