/*
 * A Syncfusion card that shows one lesson date and the diary entries for it. Setting LessonDate
 * fires a change callback that formats the date into three labels. Setting Diaries hands the list
 * to diariesList as its items source. Both callbacks write to elements that InitializeComponent
 * creates in the constructor. Tapping the image button runs GotoDiaryDateCommand with the current
 * LessonDate.
 */
using RenriRen.Shared.Models;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Cards;

namespace RenriRen.Shared.Controls;

public partial class DashboardCardViewItem : SfCardView
{
    /// <summary>
    /// TwoWay lets a binding receive values written to this property, and the labels are refreshed
    /// only through the change callback.
    /// </summary>
    public static readonly BindableProperty LessonDateProperty = BindableProperty.Create(nameof(LessonDate), typeof(DateTime), typeof(DashboardCardViewItem), null, BindingMode.TwoWay, null,
        (bindable, value, newValue) =>
        {
            if (newValue != null)
            {
                (bindable as DashboardCardViewItem).SetLessonDate((DateTime)newValue);
            }
        });

    public DateTime LessonDate
    {
        get { return (DateTime)GetValue(LessonDateProperty); }
        set
        {
            SetValue(LessonDateProperty, value);
        }
    }

    /// <summary>
    /// Each format uses the current culture. The fifth day of a month gives "05" in the day label,
    /// because "dd" pads to two digits, while "MMMM" and "dddd" give full month and weekday names.
    /// </summary>
    private void SetLessonDate(DateTime newValue)
    {
        lessonDay.Text = newValue.ToString("dd");
        lessonMonthYear.Text = newValue.ToString("MMMM yyyy");
        lessonDayOfWeek.Text = newValue.ToString("dddd");
    }


    /// <summary>
    /// The callback skips null, so setting Diaries to null leaves the earlier items showing in
    /// diariesList.
    /// </summary>
    public static readonly BindableProperty DiariesProperty = BindableProperty
        .Create(nameof(Diaries), typeof(IList<DiaryModel>),
            typeof(DashboardCardViewItem),
            default(IList<DiaryModel>), BindingMode.TwoWay, null,
            (bindable, value, newValue) =>
            {
                if (newValue != null)
                {
                    (bindable as DashboardCardViewItem).SetDiaries((IList<DiaryModel>)newValue);
                }
            });

    public DashboardCardViewItem()
    {
        InitializeComponent();
       
    }

    
    public IList<DiaryModel> Diaries
    {
        get { return (IList<DiaryModel>)GetValue(DiariesProperty); }
        set
        {
            SetValue(DiariesProperty, value);
        }
    }

    /// <summary>
    /// The list is assigned as it is, so later changes appear only if the collection raises change
    /// notifications.
    /// </summary>
    private void SetDiaries(IList<DiaryModel> diaries)
    {
        diariesList.ItemsSource = diaries;
    }


    /// <summary>
    /// OneWay lets the command flow from the binding source into the control only.
    /// </summary>
    public static readonly BindableProperty GotoDiaryDetailedCommandProperty
        = BindableProperty.Create(nameof(GotoDiaryDetailedCommand),
            typeof(ICommand),
            typeof(DiaryListItem),
            default(ICommand),
            BindingMode.OneWay);

    public ICommand GotoDiaryDetailedCommand
    {
        get { return (ICommand)GetValue(GotoDiaryDetailedCommandProperty); }
        set
        {
            SetValue(GotoDiaryDetailedCommandProperty, value);
        }
    }
    

    public static readonly BindableProperty GotoDiaryDateCommandProperty
        = BindableProperty.Create(nameof(GotoDiaryDateCommand),
            typeof(ICommand),
            typeof(DashboardCardViewItem),
            default(ICommand),
            BindingMode.OneWay);

    public ICommand GotoDiaryDateCommand
    {
        get { return (ICommand)GetValue(GotoDiaryDateCommandProperty); }
        set
        {
            SetValue(GotoDiaryDateCommandProperty, value);
        }
    }



    /// <summary>
    /// Nothing happens when no command is bound. LessonDate is passed as the parameter so the
    /// command knows which day was tapped.
    /// </summary>
    void ImageButton_Tapped(System.Object sender, Microsoft.Maui.Controls.TappedEventArgs e)
    {
        if (GotoDiaryDateCommand != null)
        {
            GotoDiaryDateCommand.Execute(LessonDate);
        }
    }

    
}
