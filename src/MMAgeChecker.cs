/*
 * Runs a birth-date gate built from three centred scrolling lists for month, day and year. lastDay
 * holds the chosen day. Update rebuilds the day list whenever the centred month or year changes,
 * clamping lastDay to the new month's length; otherwise it snaps the day list back to lastDay,
 * which drag completion and the day step methods keep current. ContinuePressed compares the age
 * with MIN_AGE: a pass is saved and fires the passed callback, and a fail shows the second screen
 * and leaves the failed callback for NotOldEnoughReturn.
 */
using UnityEngine;
using System.Collections;
using System;

public class MMAgeChecker : MonoBehaviour
{
  #region Public Members
  private const int MIN_AGE = 13;
  /// <summary>
  /// Only the presence of the key is checked, and setting false writes nothing, so a stored pass
  /// persists across launches through this property.
  /// </summary>
  public static bool HasPassedAgeCheck
  {
    get
    {
      return PlayerPrefs.HasKey("PassedAgeCheck");
    }
    set
    {
      if (value == true)
      {
        PlayerPrefs.SetInt("PassedAgeCheck", 1);
      }
    }
  }

  /// <summary>
  /// Static and not saved, so it lasts for the process and sends later ShowAgeChecker calls
  /// straight to the failure screen.
  /// </summary>
  public static bool m_FailedAgeCheckThisSession = false;

  #endregion
  public GameObject m_Screen1;
  public GameObject m_Screen2;

  public UIDraggablePanel m_MonthDraggable;
  public UIGrid m_MonthGrid;
  public UICenterOnChild m_MonthCentre;
  public UIScrollBar m_DayScrollBar;

  public UIDraggablePanel m_DayDraggable;
  public UIGrid m_DayGrid;
  public UICenterOnChild m_DayCentre;

  public UIDraggablePanel m_YearDraggable;
  public UIGrid m_YearGrid;
  public UICenterOnChild m_YearCentre;
  public UILabel m_NamePrefab;
  private string m_LastMonth;
  private string m_LastYear;
  private Transform _centredDayLastFrame;
  private string[] m_Months =
  {
    "January",
    "February",
    "March",
    "April",
    "May",
    "June",
    "July",
    "August",
    "September",
    "October",
    "November",
    "December"
  };

  /// <summary>
  /// February holds -1 as a marker; NumberDaysInMonth replaces it with 28 or 29 based on the
  /// selected year.
  /// </summary>
  private int[] m_DaysPerMonth =
  {
    31,
    -1,
    //28/29 depending on year,
    31,	
    30,
    31,
    30,
    31,
    31,
    30,
    31,
    30,
    31,
  };

  private void FireAgeCheckerPassedEvent()
  {
    if (m_AgeCheckerPassed != null)
    {
      m_AgeCheckerPassed();
    }
    // Both callbacks are cleared whichever one fires, so handlers from one showing never run in a
    // later one.
    m_AgeCheckerPassed = null;
    m_AgeCheckerFailed = null;
    gameObject.SetActive(false);
  }

  private void FireAgeCheckerFailedEvent()
  {
    if (m_AgeCheckerFailed != null)
    {
      m_AgeCheckerFailed();
    }
    m_AgeCheckerPassed = null;
    m_AgeCheckerFailed = null;
    gameObject.SetActive(false);
  }

  private void Awake()
  {
    // Drag completion records the day the user dragged to; without it Update would pull the day
    // list back to the previous lastDay.
    m_DayDraggable.onDragFinished2 += DayDragFinished;
    int year = System.DateTime.Now.Year;
    // Year labels run from the current year down to 1901, newest first.
    for (int i = year; i > 1900; --i)
    {
      UILabel yearLabel = Instantiate(m_NamePrefab) as UILabel;
      yearLabel.transform.parent = m_YearGrid.transform;
      yearLabel.transform.localScale = Vector3.one * 40;
      yearLabel.transform.localPosition = Vector3.zero;
      yearLabel.text = i.ToString();
    }
  }
  #region DayStuff
  int lastDay = 1;
  private float minMomentum = 35f;
  private float maxMomentum = 1000f;
  private void DayDragFinished()
  {
    if (m_DayCentre.centeredObject != null)
    {
      int outDay = -1;
      Int32.TryParse(m_DayCentre.centeredObject.GetComponent<UILabel>().text, out outDay);
      if (outDay != -1)
      {
        lastDay = outDay;
      }
    }
    else
    {

    }
  }
  #endregion
  #region UnityFunctions

  private void OnEnable()
  {
    this.m_Screen1.SetActive(true);
    this.m_Screen2.SetActive(false);
    this.m_MonthCentre.Recenter();
    this.m_YearCentre.Recenter();
    this.m_YearGrid.Reposition();
    this.m_YearDraggable.ResetPosition();
    this.StartCoroutine(RefreshMonthYearDelayed());

  }

  private IEnumerator RefreshMonthYearDelayed()
  {
    // Skips one frame, then moves the month and year lists by one cell each and recentres them.
    yield return null;
    FirstNameUp();
    LastNameUp();
  }

  private event Action m_AgeCheckerPassed;
  private event Action m_AgeCheckerFailed;

  private void Update()
  {
    if (m_MonthCentre.centeredObject == null ||
        m_YearCentre.centeredObject == null)
    {
      return;
    }

    string currentMonth = m_MonthCentre.centeredObject.GetComponent<UILabel>().text;
    string currentYear = m_YearCentre.centeredObject.GetComponent<UILabel>().text;

    // m_LastMonth and m_LastYear start null, so the first frame with both lists centred builds the
    // day list. SetLastKnownDay must run before SpawnDaysBasedOnMonth because the rebuild destroys
    // the label it reads. It also clamps lastDay, so 31 in January becomes 28 when the month moves
    // to February of a non-leap year, and that label is centred.
    if (m_LastMonth != currentMonth || m_LastYear != currentYear)
    {
      SetLastKnownDay();
      SpawnDaysBasedOnMonth();
      m_LastMonth = currentMonth;
      m_LastYear = currentYear;
    }
    else
    {
      if (m_DayCentre.centeredObject == null)
      {
        return;
      }

      string currentDay = m_DayCentre.centeredObject.GetComponent<UILabel>().text;
      // With the month and year unchanged, a centred day that differs from lastDay is treated as
      // drift, and the list is recentred on lastDay.
      if (string.Compare(lastDay.ToString(), currentDay) != 0)
      {
        RecenterOnLastKnownDay();
      }
    }
  }

  public void ShowAgeChecker(Action a_OnAgeCheckerPassed, Action a_OnAgeCheckerFailed)
  {
    m_AgeCheckerPassed = a_OnAgeCheckerPassed;
    m_AgeCheckerFailed = a_OnAgeCheckerFailed;

    if (MMAgeChecker.HasPassedAgeCheck == true)
    {
      // We've already checked the player age. Immediately fire the age checker passed event.
      FireAgeCheckerPassedEvent();
    }
    else if (m_FailedAgeCheckThisSession == true)			// We tried to fire the age checker this session and they weren't old enough, go to screen 2 and show them an error message.
    {
      gameObject.SetActive(true);
      // SetActive(true) runs OnEnable immediately, and that turns screen 1 on, so the screens are
      // swapped only after it.
      m_Screen1.SetActive(false);
      m_Screen2.SetActive(true);
    }
    else													// Otherwise, show the age checker.
    {
      gameObject.SetActive(true);
    }
  }

  private void SpawnDaysBasedOnMonth()
  {
    int year = int.Parse(m_YearCentre.centeredObject.GetComponent<UILabel>().text);
    // The scroll value is kept and restored at the end, so rebuilding the list leaves the scroll
    // bar where it was.
    float scrollVal = m_DayScrollBar.scrollValue;

    int childCount = this.m_DayGrid.transform.childCount;
    // DestroyImmediate removes the child at once, so index 0 always holds the next one; the count
    // is taken before the loop.
    for (int i = 0; i < childCount; ++i)
    {
      GameObject.DestroyImmediate(this.m_DayGrid.transform.GetChild(0).gameObject);
    }

    string month = m_MonthCentre.centeredObject.GetComponent<UILabel>().text;
    int index = -1;
    for (int i = 0; i < m_Months.Length; ++i)
    {
      if (m_Months[i] == month)
      {
        index = i;
        break;
      }
    }

    int numDays = NumberDaysInMonth(index, year);

    Transform toCentreOn = null;
    for (int i = 0; i < numDays; ++i)
    {
      UILabel dayLabel  = Instantiate(m_NamePrefab) as UILabel;
      dayLabel.transform.parent = m_DayGrid.transform;
      dayLabel.transform.localScale = Vector3.one * 40;
      dayLabel.transform.localPosition = Vector3.zero;
      dayLabel.text = (i + 1).ToString();
      dayLabel.name = (i + 1).ToString();
      // The label whose number equals lastDay is centred; if none matches, Recenter is used
      // instead.
      if (lastDay == (i+1))
      {
        toCentreOn = dayLabel.transform;
      }
    }
    this.m_DayGrid.Reposition();
    this.m_DayDraggable.ResetPosition();
    if (toCentreOn == null)
    {
      m_DayCentre.Recenter();
    }
    else
    {
      m_DayCentre.CenterOnTransform(toCentreOn);
    }
    m_DayScrollBar.scrollValue = scrollVal;
  }

  private int NumberDaysInMonth(int a_Index, int a_Year)
  {
    // Should handle Febrauray and leap years.
    int numDays = m_DaysPerMonth[a_Index];
    // The -1 marker belongs only to February and is resolved by IsLeapYear.
    if (numDays == -1)
    {
      return this.IsLeapYear(a_Year) ? 29 : 28;
    }
    return numDays;
  }

  private void EnforceMonthDayLimits()
  {
    // A day of zero or less, as MidNameUp can leave, becomes 1 without any check against the
    // month.
    if (lastDay <= 0)
    {
      lastDay = 1;
      return;
    }
    string strMonth = m_MonthCentre.centeredObject.GetComponent<UILabel>().text;
    int year = int.Parse(m_YearCentre.centeredObject.GetComponent<UILabel>().text);
    int index = -1;
    for (int i = 0; i < m_Months.Length; ++i)
    {
      if (m_Months[i] == strMonth)
      {
        index = i;
        break;
      }
    }
    int numDays = NumberDaysInMonth(index, year);
    // Clamps to the month's length; for example, day 30 in February of 2001 becomes 28.
    if (lastDay > numDays)
    {
      lastDay = numDays;
    }

    return;
  }

  private void SetLastKnownDay()
  {
    // With no centred label, lastDay becomes 1. Unparsable text makes TryParse leave 0, which
    // EnforceMonthDayLimits then raises to 1.
    if (m_DayCentre.centeredObject == null)
    {
      lastDay = 1;
      return;
    }
    int outNumber = -1;
    Int32.TryParse(m_DayCentre.centeredObject.GetComponent<UILabel>().text, out outNumber);
    if (outNumber != -1)
    {
      lastDay = outNumber;
    }
    else
    {
      lastDay = 1;
    }
    EnforceMonthDayLimits();
  }

  private void RecenterOnLastKnownDay()
  {
    // Clamps first, so a day stepped past the month's end lands on the last label, such as 32
    // becoming 31 in January.
    EnforceMonthDayLimits();
    Transform trans = null;
    int number = -1;
    UILabel[] labels = this.m_DayDraggable.GetComponentsInChildren<UILabel>();
    for (int i = 0; i < labels.Length; ++i)
    {
      UILabel label = labels[i];
      Int32.TryParse(label.text, out number);
      if (lastDay == number)
      {
        trans = label.transform;
        m_DayCentre.CenterOnTransform(trans);
        return;
      }
    }
    return;
  }


  #endregion
  #region CustomFunctions

  private bool IsLeapYear(int year)
  {
    // Gregorian rule: 2000 is a leap year, and 1900 is not, because it is a century year that is
    // not divisible by 400.
    return year % 4 == 0 && (year % 100 != 0 || year % 400 == 0);
  }

  public void ContinuePressed()
  {
    string month = m_MonthCentre.centeredObject.GetComponent<UILabel>().text;
    int index = -1;
    for(int i = 0; i < m_Months.Length; ++i)
    {
      if(m_Months[i] == month)
      {
        index = i;
        break;
      }
    }

    int year = int.Parse(m_YearCentre.centeredObject.GetComponent<UILabel>().text);
    int day = int.Parse(m_DayCentre.centeredObject.GetComponent<UILabel>().text);

    System.DateTime birthDate = new System.DateTime(year, index + 1, day);	// Months are 1 indexed.

    if (IsOldEnough(birthDate) == true)
    {
      MMAgeChecker.HasPassedAgeCheck = true;
      FireAgeCheckerPassedEvent();
    }
    else
    {
      m_FailedAgeCheckThisSession = true;
      this.m_Screen1.SetActive(false);
      this.m_Screen2.SetActive(true);
    }
  }

  private bool IsOldEnough(System.DateTime a_BirthDate)
  {
    System.DateTime today = System.DateTime.Today;

    // get the difference in years
    int years = today.Year - a_BirthDate.Year;

    // subtract another year if we're before the
    // birth day in the current year
    if (a_BirthDate > today.AddYears(-years))
      --years;

    // For someone born 13 years ago tomorrow, years starts at 13, but the birth date lies after
    // today minus 13 years, so years drops to 12 and the check fails; on the birthday itself it
    // passes.
    return (years >= MIN_AGE);
  }

  public void NotOldEnoughReturn()
  {
    FireAgeCheckerFailedEvent();
  }

  #region BLEGH
  private void MoveName(UICenterOnChild a_CenteredName, UIDraggablePanel a_NamePanel, bool a_MoveUp)
  {
    // Up moves the panel by minus one cell height. The grid is read from the UICenterOnChild's own
    // object, so that object must carry a UIGrid. For a cell height of 50.4, up moves -50 on y,
    // and Recenter then snaps to a child.
    int sign = a_MoveUp ? -1 : 1;
    int distance = sign * Mathf.RoundToInt(a_CenteredName.GetComponent<UIGrid>().cellHeight);
    a_NamePanel.MoveRelative(new Vector3(0, distance, 0));
    a_CenteredName.Recenter();
  }

  private void FirstNameUp()
  {
    MoveName(m_MonthCentre, m_MonthDraggable, true);
  }

  private void FirstNameDown()
  {
    MoveName(m_MonthCentre, m_MonthDraggable, false);
  }

  private void MidNameUp()
  {
    MoveName(m_DayCentre, m_DayDraggable, true);
    // lastDay follows the step so Update does not snap the list back; it may leave the month's
    // range here and is clamped on the next recentre.
    --lastDay;
  }

  private void MidNameDown()
  {
    MoveName(m_DayCentre, m_DayDraggable, false);
    ++lastDay;
  }

  private void LastNameUp()
  {
    MoveName(m_YearCentre, m_YearDraggable, true);
  }

  private void LastNameDown()
  {
    MoveName(m_YearCentre, m_YearDraggable, false);
  }

  #endregion
  #endregion

}
