/*
 * Holds static lookup tables for pet species and genera: each species' genus, the species listed
 * under each genus, display names, a scale weight and a UI offset. GetSpeciesForName reverses the
 * species name table by trying each species value in turn, so renaming a species changes which
 * input strings it accepts. GetGUIIconForSpecies is the only member that uses instance data. It
 * loads a prefab carrying this same component and indexes that prefab's texture array by the
 * species' integer value. The other members read no shared state.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

public class PetDataUtility : MonoBehaviour
{
    ///<summary> Image for each species 
    ///          [INDEX MATCHES UP WITH IDS IN EPetSpecies]
    ///</summary>
    public Texture[] m_arrPetGUIIconTextures;

    ///<summary> Returns the genus associated with the given species </summary>
    public static EPetGenus GetGenusOfSpecies(EPetSpecies a_eSpecies)
    {
        // URSINE Genus
        bool bGenus = false;
        // One flag is shared by every group below. It is reset by returning as soon as a group
        // matches, so it is still false whenever the next group is tested. For example,
        // FELINE_LYNX fails the URSINE and AVIAN groups, sets the flag in the FELINE group and
        // returns FELINE.
        if (a_eSpecies == EPetSpecies.URSINE_KERMODEBEAR) { bGenus = true; }
        if (a_eSpecies == EPetSpecies.URSINE_GRIZZLYBEAR) { bGenus = true; }
        if (a_eSpecies == EPetSpecies.URSINE_MOONBEAR) { bGenus = true; }
        if (a_eSpecies == EPetSpecies.URSINE_BLUEBEAR) { bGenus = true; }
        // Each group ends with this test, so a species listed in two groups would get the genus of
        // the earlier one.
        if (bGenus) { return EPetGenus.URSINE; }

        // AVIAN Genus
        if (a_eSpecies == EPetSpecies.AVIAN_HAWK) { bGenus = true; }
        if (a_eSpecies == EPetSpecies.AVIAN_OSPREY) { bGenus = true; }
        if (a_eSpecies == EPetSpecies.AVIAN_RAVEN) { bGenus = true; }
        if (a_eSpecies == EPetSpecies.AVIAN_BRAHMINYKITE) { bGenus = true; }
        if (bGenus) { return EPetGenus.AVIAN; }

        // FELINE Genus
        if (a_eSpecies == EPetSpecies.TIGER) { bGenus = true; }
        if (a_eSpecies == EPetSpecies.FELINE_LYNX) { bGenus = true; }
        if (a_eSpecies == EPetSpecies.FELINE_PANTHER) { bGenus = true; }
        if (a_eSpecies == EPetSpecies.FELINE_CHEETAH) { bGenus = true; }
        if (bGenus) { return EPetGenus.FELINE; }

        // CANINE Genus
        if (a_eSpecies == EPetSpecies.FOX) { bGenus = true; }
        if (a_eSpecies == EPetSpecies.CANINE_HUSKY) { bGenus = true; }
        if (a_eSpecies == EPetSpecies.CANINE_REDWOLF) { bGenus = true; }
        if (a_eSpecies == EPetSpecies.CANINE_AFRICANPAINTEDWOLF) { bGenus = true; }
        if (bGenus) { return EPetGenus.CANINE; }

        // EQUINE Genus
        if (a_eSpecies == EPetSpecies.EQUINE_FELL) { bGenus = true; }
        if (a_eSpecies == EPetSpecies.EQUINE_ZEBRA) { bGenus = true; }
        if (a_eSpecies == EPetSpecies.EQUINE_MUSTANG) { bGenus = true; }
        if (a_eSpecies == EPetSpecies.EQUINE_SABINO) { bGenus = true; }
        if (bGenus) { return EPetGenus.EQUINE; }

        // POLECAT Genus
        if (a_eSpecies == EPetSpecies.POLECAT_MARTEN) { bGenus = true; }
        if (a_eSpecies == EPetSpecies.POLECAT_CIVET) { bGenus = true; }
        if (a_eSpecies == EPetSpecies.POLECAT_RACCOON) { bGenus = true; }
        if (a_eSpecies == EPetSpecies.POLECAT_REDPANDA) { bGenus = true; }
        if (bGenus) { return EPetGenus.POLECAT; }

        // LIZARD Genus
        if (a_eSpecies == EPetSpecies.KOMODO) { bGenus = true; }
        if (a_eSpecies == EPetSpecies.LIZARD_BEARDEDDRAGON) { bGenus = true; }
        if (a_eSpecies == EPetSpecies.LIZARD_FIRESALAMANDER) { bGenus = true; }
        if (a_eSpecies == EPetSpecies.LIZARD_GECKO) { bGenus = true; }
        if (bGenus) { return EPetGenus.LIZARD; }

        // PENGUIN Genus
        if (a_eSpecies == EPetSpecies.PENGUIN) { bGenus = true; }
        if (a_eSpecies == EPetSpecies.PENGUIN_ROYALPENGUIN) { bGenus = true; }
        if (a_eSpecies == EPetSpecies.PENGUIN_BLUEPENGUIN) { bGenus = true; }
        if (a_eSpecies == EPetSpecies.PENGUIN_BANDEDPENGUIN) { bGenus = true; }
        if (bGenus) { return EPetGenus.PENGUIN; }

        // Any species not listed in a group above, including INVALID, ends here.
        return EPetGenus.INVALID;
    }

    ///<summary> Returns all species associated with the given genus </summary>
    public static List<EPetSpecies> GetSpeciesListForGenus(EPetGenus a_eGenus)
    {
        // A new list is built on every call, so callers may change it freely.
        List<EPetSpecies> arrRetVal = new List<EPetSpecies>();
        // The species added under each genus are written out here separately from
        // GetGenusOfSpecies. The two tables do not list the same members, so a species' genus does
        // not guarantee it appears in that genus' list.
        if (a_eGenus == EPetGenus.URSINE)
        {
            arrRetVal.Add(EPetSpecies.URSINE_KERMODEBEAR);
            arrRetVal.Add(EPetSpecies.URSINE_GRIZZLYBEAR);
            arrRetVal.Add(EPetSpecies.URSINE_MOONBEAR);
            arrRetVal.Add(EPetSpecies.URSINE_BLUEBEAR);
        }
        else if (a_eGenus == EPetGenus.AVIAN)
        {
            arrRetVal.Add(EPetSpecies.AVIAN_HAWK);
            arrRetVal.Add(EPetSpecies.AVIAN_OSPREY);
            arrRetVal.Add(EPetSpecies.AVIAN_RAVEN);
        }
        else if (a_eGenus == EPetGenus.FELINE)
        {
            arrRetVal.Add(EPetSpecies.TIGER);
            arrRetVal.Add(EPetSpecies.FELINE_PANTHER);
            arrRetVal.Add(EPetSpecies.FELINE_CHEETAH);
        }
        else if (a_eGenus == EPetGenus.CANINE)
        {
            arrRetVal.Add(EPetSpecies.FOX);
            arrRetVal.Add(EPetSpecies.CANINE_HUSKY);
            arrRetVal.Add(EPetSpecies.CANINE_REDWOLF);
        }
        else if (a_eGenus == EPetGenus.EQUINE)
        {
            arrRetVal.Add(EPetSpecies.EQUINE_FELL);
            arrRetVal.Add(EPetSpecies.EQUINE_ZEBRA);
            arrRetVal.Add(EPetSpecies.EQUINE_MUSTANG);
            arrRetVal.Add(EPetSpecies.EQUINE_SABINO);
        }
        else if (a_eGenus == EPetGenus.POLECAT)
        {
            arrRetVal.Add(EPetSpecies.POLECAT_CIVET);
            arrRetVal.Add(EPetSpecies.POLECAT_RACCOON);
            arrRetVal.Add(EPetSpecies.POLECAT_REDPANDA);
        }
        else if (a_eGenus == EPetGenus.LIZARD)
        {
            arrRetVal.Add(EPetSpecies.KOMODO);
            arrRetVal.Add(EPetSpecies.LIZARD_BEARDEDDRAGON);
            arrRetVal.Add(EPetSpecies.LIZARD_FIRESALAMANDER);
            arrRetVal.Add(EPetSpecies.LIZARD_GECKO);
        }
        else if (a_eGenus == EPetGenus.PENGUIN)
        {
            arrRetVal.Add(EPetSpecies.PENGUIN);
            arrRetVal.Add(EPetSpecies.PENGUIN_ROYALPENGUIN);
            arrRetVal.Add(EPetSpecies.PENGUIN_BLUEPENGUIN);
        }
        // An unmatched genus, such as INVALID, returns an empty list rather than null.
        return arrRetVal;
    }

    ///<summary> Returns the name of the given genus </summary>
    public static string GetNameOfGenus(EPetGenus a_eGenus)
    {
        // An unmatched genus leaves this empty string as the result.
        string strRetVal = string.Empty;
        // The names are lowercase plural group names meant for display. Some differ from the enum
        // name; for example, POLECAT becomes "foragers".
        switch(a_eGenus)
        {
            case EPetGenus.URSINE: { strRetVal = "bears"; break; }
            case EPetGenus.AVIAN: { strRetVal = "birds"; break; }
            case EPetGenus.FELINE: { strRetVal = "felines"; break; }
            case EPetGenus.CANINE: { strRetVal = "canines"; break; }
            case EPetGenus.EQUINE: { strRetVal = "horses"; break; }
            case EPetGenus.POLECAT: { strRetVal = "foragers"; break; }
            case EPetGenus.LIZARD: { strRetVal = "reptiles"; break; }
            case EPetGenus.PENGUIN: { strRetVal = "penguins"; break; }
        }
        // Callers get an empty string, not null, for genera with no case.
        return strRetVal;
    }

    ///<summary> Returns the name of the given species </summary>
    public static string GetNameOfSpecies(EPetSpecies a_eSpecies)
    {
        // These lowercase strings double as the keys that GetSpeciesForName matches against, so
        // spelling or case changes here affect name lookups.
        string strRetVal = string.Empty;
        switch(a_eSpecies)
        {
            case EPetSpecies.URSINE_KERMODEBEAR: { strRetVal = "kermode bear"; break; }
            case EPetSpecies.URSINE_GRIZZLYBEAR: { strRetVal = "grizzly bear"; break; }
            case EPetSpecies.URSINE_MOONBEAR: { strRetVal = "moon bear"; break; }
            case EPetSpecies.URSINE_BLUEBEAR: { strRetVal = "blue bear"; break; }

            case EPetSpecies.AVIAN_HAWK: { strRetVal = "hawk"; break; }
            case EPetSpecies.AVIAN_OSPREY: { strRetVal = "osprey"; break; }
            case EPetSpecies.AVIAN_RAVEN: { strRetVal = "raven"; break; }
            case EPetSpecies.AVIAN_BRAHMINYKITE: { strRetVal = "brahminy kite"; break; }

            case EPetSpecies.TIGER: { strRetVal = "tiger"; break; }
            case EPetSpecies.FELINE_LYNX: { strRetVal = "lynx"; break; }
            case EPetSpecies.FELINE_PANTHER: { strRetVal = "panther"; break; }
            case EPetSpecies.FELINE_CHEETAH: { strRetVal = "cheetah"; break; }

            case EPetSpecies.FOX: { strRetVal = "fox"; break; }
            case EPetSpecies.CANINE_HUSKY: { strRetVal = "husky"; break; }
            case EPetSpecies.CANINE_REDWOLF: { strRetVal = "red wolf"; break; }
            case EPetSpecies.CANINE_AFRICANPAINTEDWOLF: { strRetVal = "african painted wolf"; break; }

            case EPetSpecies.EQUINE_FELL: { strRetVal = "fell"; break; }
            case EPetSpecies.EQUINE_ZEBRA: { strRetVal = "zebra"; break; }
            case EPetSpecies.EQUINE_MUSTANG: { strRetVal = "mustang"; break; }
            case EPetSpecies.EQUINE_SABINO: { strRetVal = "sabino"; break; }

            case EPetSpecies.POLECAT_MARTEN: { strRetVal = "marten"; break; }
            case EPetSpecies.POLECAT_CIVET: { strRetVal = "civet"; break; }
            case EPetSpecies.POLECAT_RACCOON: { strRetVal = "raccoon"; break; }
            case EPetSpecies.POLECAT_REDPANDA: { strRetVal = "red panda"; break; }

            case EPetSpecies.KOMODO: { strRetVal = "komodo dragon"; break; }
            case EPetSpecies.LIZARD_BEARDEDDRAGON: { strRetVal = "bearded dragon"; break; }
            case EPetSpecies.LIZARD_FIRESALAMANDER: { strRetVal = "fire salamander"; break; }
            case EPetSpecies.LIZARD_GECKO: { strRetVal = "gecko"; break; }

            case EPetSpecies.PENGUIN: { strRetVal = "emperor penguin"; break; }
            case EPetSpecies.PENGUIN_ROYALPENGUIN: { strRetVal = "royal penguin"; break; }
            case EPetSpecies.PENGUIN_BLUEPENGUIN: { strRetVal = "blue penguin"; break; }
            case EPetSpecies.PENGUIN_BANDEDPENGUIN: { strRetVal = "banded penguin"; break; }
        }
        // Species values with no case, such as INVALID, produce an empty string.
        return strRetVal;
    }

    ///<summary>
    /// Returns a EPetSpecies matching the given name
    ///</summary>
    public static EPetSpecies GetSpeciesForName(string a_strName)
    {
        // Logs every lookup to the Unity console, including the exact input in brackets, so stray
        // whitespace in the input is visible.
        UnityEngine.Debug.Log("-- Comparing species name [" + a_strName + "]");
        // Each integer in the range is cast to a species and its name built by GetNameOfSpecies.
        // The loop stops at the first exact, case-sensitive match. For example, "red wolf" matches
        // only when CANINE_REDWOLF's value is within the range.
        for (int Index = 0; Index < 33; ++Index)
        {
            EPetSpecies eSpecies = (EPetSpecies)Index;
            if (a_strName == GetNameOfSpecies(eSpecies)) { return eSpecies; }
        }
        // Input that matches no name, or that differs only in case or spacing, returns INVALID.
        return EPetSpecies.INVALID;
    }

    ///<summary> Returns a scale 'weight' to multiple any pet's default scale by
    ///          (0.5   half size, 2.0  twice as large)
    ///</summary>
    public static float GetPetDefaultScale(EPetSpecies a_eSpecies)
    {
        // The value is a multiplier on the pet's default scale. For example, a fox is drawn at 3.0
        // times its default, a tiger at 1.2 and a komodo at 0.75.
        if (a_eSpecies == EPetSpecies.FOX) { return 3.0f; }
        if (a_eSpecies == EPetSpecies.TIGER) { return 1.2f; }
        if (a_eSpecies == EPetSpecies.KOMODO) { return 0.75f; }
        // Every other species keeps its default size.
        return 1.0f;
    }

    ///<summary> Returns an (X,Y,Z) offset to position the pet visually within its UI camera
    ///</summary>
    public static Vector3 CalculateUIOffset(EPetSpecies a_ePetType)
    {
        // The fox returns early with no offset. Since it is not avian, it would get the same
        // result from the final return.
        if (a_ePetType == EPetSpecies.FOX) { return Vector3.zero;  }

        // Every species whose genus is AVIAN is shifted to (0, -0.5, 0) in its UI camera; the
        // shift comes from the genus table rather than a per-species list.
        if (PetDataUtility.GetGenusOfSpecies(a_ePetType) == EPetGenus.AVIAN) { return Vector3.down * 0.5f; }

        return Vector3.zero;
    }

    public static bool GetGUIIconForSpecies(EPetSpecies a_eSpecies, out Texture a_texOutIcon)
    {
        // The out value is assigned before any early return. This gives callers a black texture to
        // show on every false result, instead of an unassigned reference.
        a_texOutIcon = Texture2D.blackTexture;
        // The two sentinel values are rejected before indexing. COUNT's integer value could
        // otherwise land inside the array.
        if (a_eSpecies == EPetSpecies.INVALID) { return false; }
        if (a_eSpecies == EPetSpecies.COUNT) { return false; }

        // The textures come from a prefab that carries an instance of this class, not from the
        // calling instance. That lets a static method reach the inspector-assigned array. A
        // missing prefab or component returns false with the black texture.
        GameObject objWrapper = bfsResources.Load("2D-Assets/SpiritAnimals/PetDataUtility_prefab", typeof(GameObject)) as GameObject;
        if (objWrapper == null) { return false; }
        PetDataUtility refPetDataUtility = objWrapper.GetComponent<PetDataUtility>();
        if (refPetDataUtility == null) { return false; }
        if (refPetDataUtility.m_arrPetGUIIconTextures == null) { return false; }
        // The species' integer value is the array index, so the array must be longer than that
        // value. For example, a species with value 5 needs at least 6 entries, and slot 5 must not
        // be null.
        if (refPetDataUtility.m_arrPetGUIIconTextures.Length <= (int)a_eSpecies) { return false; }
        if (refPetDataUtility.m_arrPetGUIIconTextures[(int)a_eSpecies] == null) { return false; }

        // Only this path returns true, and it hands back the texture exactly as stored in the
        // prefab's array.
        a_texOutIcon = refPetDataUtility.m_arrPetGUIIconTextures[(int)a_eSpecies];
        return true;
    }
}
