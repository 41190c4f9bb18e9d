/*
 * Declares two enums without explicit values: SquircleType, with eight members, and AspectType,
 * with three.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using TorriVo.Core.ViewModels;
using Math = System.Math;

namespace TorriVo.Droid
{
    public enum SquircleType { Error, Card, Line, Badge, Button, SquareButton, AnswerButton, RhymeCard }

    public enum AspectType { Short, Medium, Long }
}
